using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviTia.Controls
{
    /// <summary>
    /// A control to display a visual gallery, allowing for easy navigation
    /// between content pages, both through touch and through a built-in set
    /// of controls. Displays content as a series of pages organized in a grid.
    /// </summary>
    public partial class Gallery : Grid
    {
        /// DEPENDENCY PROPERTIES

        /// <summary>
        /// How many pixels the user must drag this control
        /// in order to change to the next page
        /// </summary>
        public static DependencyProperty swipeLengthProperty =
            DependencyProperty.Register("SwipeLength", typeof(Double), typeof(Gallery));

        /// <summary>
        /// How many pixels the user must drag this control
        /// in order to change to the next page
        /// </summary>
        public Double SwipeLength
        {
            get { return (Double)GetValue(swipeLengthProperty); }
            set { SetValue(swipeLengthProperty, value); }
        }

        /// <summary>
        /// Time for transition animation
        /// </summary>
        public static DependencyProperty animationTimeProperty =
            DependencyProperty.Register("AnimationTime", typeof(Double), typeof(Gallery));

        /// <summary>
        /// Time for transition animation
        /// </summary>
        public Double AnimationTime
        {
            get { return (Double)GetValue(animationTimeProperty); }
            set { SetValue(animationTimeProperty, value); }
        }

        /// <summary>
        /// Animation's easing function
        /// </summary>
        public static DependencyProperty easingFunctionProperty =
            DependencyProperty.Register("EasingFunction", typeof(IEasingFunction), typeof(Gallery));

        /// <summary>
        /// Animation's easing function
        /// </summary>
        public IEasingFunction EasingFunction
        {
            get { return (IEasingFunction)GetValue(easingFunctionProperty); }
            set { SetValue(easingFunctionProperty, value); }
        }

        #region DisplayedPageIndex
        /// <summary>
        /// Index of page currently displayed
        /// </summary>
        public static DependencyProperty displayedPageIndexProperty =
            DependencyProperty.Register("DisplayedPageIndex", typeof(int), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnDisplayedPageIndexChanged)));

        /// <summary>
        /// Index of page currently displayed
        /// </summary>
        public int DisplayedPageIndex
        {
            get { return (int)GetValue(displayedPageIndexProperty); }
            set { SetValue(displayedPageIndexProperty, value); }
        }
        #endregion

        #region Content
        /// <summary>
        /// Collection of all content to be displayed,
        /// including pages that are not shown at once
        /// </summary>
        public static DependencyProperty contentProperty =
            DependencyProperty.Register("Content", typeof(ObservableCollection<UIElement>), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnContentChanged)));

        /// <summary>
        /// Collection of all content to be displayed,
        /// including pages that are not shown at once
        /// </summary>
        public ObservableCollection<UIElement> Content
        {
            get { return (ObservableCollection<UIElement>)GetValue(contentProperty); }
            set
            {
                if (Content != null)
                {
                    Content.CollectionChanged -= OnContentCollectionChanged;
                }
                SetValue(contentProperty, value);
                if (value != null)
                {
                    Content.CollectionChanged += OnContentCollectionChanged;
                }
            }
        }
        #endregion

        #region RowCount
        /// <summary>
        /// How many rows are displayed at time
        /// </summary>
        public static DependencyProperty rowCountProperty =
            DependencyProperty.Register("RowCount", typeof(int), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnRowCountChanged)));

        /// <summary>
        /// How many rows are displayed at time
        /// </summary>
        public int RowCount
        {
            get { return (int)GetValue(rowCountProperty); }
            set { SetValue(rowCountProperty, value); }
        }
        #endregion

        #region ColumnCount
        /// <summary>
        /// How many columns are displayed at time
        /// </summary>
        public static readonly DependencyProperty columnCountProperty =
            DependencyProperty.Register("ColumnCount", typeof(int), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnColumnCountChanged)));

        /// <summary>
        /// How many columns are displayed at time
        /// </summary>
        public int ColumnCount
        {
            get { return (int)GetValue(columnCountProperty); }
            set { SetValue(columnCountProperty, value); }
        }
        #endregion

        #region NavigationButtonDisabledStyle
        /// <summary>
        /// Style for navigation buttons
        /// in a state where they cannot be pressed
        /// </summary>
        public static DependencyProperty navigationButtonDisabledStyleProperty =
            DependencyProperty.Register("NavigationButtonDisabledStyle", typeof(Style), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnNavigationButtonDisabledStyleChanged)));

        /// <summary>
        /// Style for navigation buttons
        /// in a state where they cannot be pressed
        /// </summary>
        public Style NavigationButtonDisabledStyle
        {
            get { return (Style)GetValue(navigationButtonDisabledStyleProperty); }
            set { SetValue(navigationButtonDisabledStyleProperty, value); }
        }
        #endregion

        #region NavigationButtonEnabledStyle
        /// <summary>
        /// Style for navigation buttons
        /// in a state where they can be pressed
        /// </summary>
        public static DependencyProperty navigationButtonEnabledStyleProperty =
            DependencyProperty.Register("NavigationButtonEnabledStyle", typeof(Style), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnNavigationButtonEnabledStyleChanged)));

        /// <summary>
        /// Style for navigation buttons
        /// in a state where they can be pressed
        /// </summary>
        public Style NavigationButtonEnabledStyle
        {
            get { return (Style)GetValue(navigationButtonEnabledStyleProperty); }
            set { SetValue(navigationButtonEnabledStyleProperty, value); }
        }
        #endregion

        #region LeftNavigationButtonContent
        /// <summary>
        /// Content of left navigation button
        /// </summary>
        public static DependencyProperty leftNavigationButtonContentProperty =
            DependencyProperty.Register("LeftNavigationButtonContent", typeof(Object), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnLeftNavigationButtonContentChanged)));

        /// <summary>
        /// Content of left navigation button
        /// </summary>
        public Object LeftNavigationButtonContent
        {
            get { return GetValue(leftNavigationButtonContentProperty); }
            set { SetValue(leftNavigationButtonContentProperty, value); }
        }
        #endregion

        #region RightNavigationButtonContent
        /// <summary>
        /// Content of right navigation button
        /// </summary>
        public static DependencyProperty rightNavigationButtonContentProperty =
            DependencyProperty.Register("RightNavigationButtonContent", typeof(Object), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnRightNavigationButtonContentChanged)));

        /// <summary>
        /// Content of right navigation button
        /// </summary>
        public Object RightNavigationButtonContent
        {
            get { return GetValue(rightNavigationButtonContentProperty); }
            set { SetValue(rightNavigationButtonContentProperty, value); }
        }
        #endregion

        #region IsCircling
        /// <summary>
        /// Determines whether you can jump from the last page to
        /// the first page and vice versa using navigation buttons.
        /// </summary>
        public static DependencyProperty isCirclingProperty =
            DependencyProperty.Register("IsCircling", typeof(bool), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnIsCirclingChanged)));

        /// <summary>
        /// Determines whether you can jump from the last page to
        /// the first page and vice versa using navigation buttons.
        /// </summary>
        public bool IsCircling
        {
            get { return (bool)GetValue(isCirclingProperty); }
            set { SetValue(isCirclingProperty, value); }
        }
        #endregion

        #region RadioButtonStyle
        /// <summary>
        /// Style of radio buttons
        /// </summary>
        public static DependencyProperty radioButtonStyleProperty =
            DependencyProperty.Register("RadioButtonStyle", typeof(Style), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnRadioButtonStyleChanged)));

        /// <summary>
        /// Style of radio buttons
        /// </summary>
        public Style RadioButtonStyle
        {
            get { return (Style)GetValue(radioButtonStyleProperty); }
            set { SetValue(radioButtonStyleProperty, value); }
        }
        #endregion

        #region DisplayRadioButtons
        /// <summary>
        /// Determines if radio buttons underneath
        /// the page are shown
        /// </summary>
        public static readonly DependencyProperty displayRadioButtonsProperty =
            DependencyProperty.Register("DisplayRadioButtons", typeof(bool), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnDisplayRadioButtonsChanged)));

        /// <summary>
        /// Determines if radio buttons underneath
        /// the page are shown
        /// </summary>
        public bool DisplayRadioButtons
        {
            get { return (bool)GetValue(displayRadioButtonsProperty); }
            set { SetValue(displayRadioButtonsProperty, value); }
        }
        #endregion

        #region DisplayNavigationButtons
        /// <summary>
        /// Determines if navigation buttons
        /// are shown when there is more than one page to be displayed
        /// </summary>
        public static DependencyProperty displayNavigationButtonsProperty =
            DependencyProperty.Register("DisplayNavigationButtons", typeof(bool), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnDisplayNavigationButtonsChanged)));

        /// <summary>
        /// Determines if navigation buttons
        /// are shown when there is more than one page to be displayed
        /// </summary>
        public bool DisplayNavigationButtons
        {
            get { return (bool)GetValue(displayNavigationButtonsProperty); }
            set { SetValue(displayNavigationButtonsProperty, value); }
        }
        #endregion

        #region NavigationButtonPosition
        /// <summary>
        /// Position of navigation buttons relative to the main page pane
        /// </summary>
        public static DependencyProperty navigationButtonPositionProperty =
            DependencyProperty.Register("NavigationButtonPosition", typeof(GalleryButtonPosition), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnNavigationButtonPositionChanged)));

        /// <summary>
        /// Position of navigation buttons relative to the main page pane
        /// </summary>
        public GalleryButtonPosition NavigationButtonPosition
        {
            get { return (GalleryButtonPosition)GetValue(navigationButtonPositionProperty); }
            set { SetValue(navigationButtonPositionProperty, value); }
        }
        #endregion

        #region RadioButtonPosition
        /// <summary>
        /// Position of radio buttons relative to the main page pane
        /// </summary>
        public static DependencyProperty radioButtonPositionProperty =
            DependencyProperty.Register("RadioButtonPosition", typeof(GalleryButtonPosition), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnRadioButtonPositionChanged)));

        /// <summary>
        /// Position of radio buttons relative to the main page pane
        /// </summary>
        public GalleryButtonPosition RadioButtonPosition
        {
            get { return (GalleryButtonPosition)GetValue(radioButtonPositionProperty); }
            set { SetValue(radioButtonPositionProperty, value); }
        }
        #endregion

        #region NavigationButtonWidth
        /// <summary>
        /// Determines the horizontal space reserved for navigation buttons
        /// </summary>
        public static DependencyProperty navigationButtonWidthProperty =
            DependencyProperty.Register("NavigationButtonWidth", typeof(GridLength), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnNavigationButtonWidthChanged)));

        /// <summary>
        /// Determines the horizontal space reserved for navigation buttons
        /// </summary>
        public GridLength NavigationButtonWidth
        {
            get { return (GridLength)GetValue(navigationButtonWidthProperty); }
            set { SetValue(navigationButtonWidthProperty, value); }
        }
        #endregion

        #region RadioButtonGroupHeight
        /// <summary>
        /// Determines the height reserved for radioButton controls
        /// </summary>
        public static DependencyProperty radioButtonGroupHeightProperty =
            DependencyProperty.Register("RadioButtonGroupHeight", typeof(GridLength), typeof(Gallery),
            new PropertyMetadata(
                new PropertyChangedCallback(OnRadioButtonGroupHeightChanged)));

        /// <summary>
        /// Determines the height reserved for radioButton controls
        /// </summary>
        public GridLength RadioButtonGroupHeight
        {
            get { return (GridLength)GetValue(radioButtonGroupHeightProperty); }
            set { SetValue(radioButtonGroupHeightProperty, value); }
        }
        #endregion

        ///<summary>
        ///Event delegating method for the PageChanged event.
        ///</summary>
        public delegate void PageChangedEventHandler(object sender, EventArgs e);

        ///<summary>
        ///Represents the method that will handle the PageChanged event
        ///raised when Page property is changed.
        ///</summary>
        public event PageChangedEventHandler PageChangedEvent;

        /// <summary>
        /// Raises the PageChanged event
        /// </summary>
        public void RaisePageChangedEvent()
        {
            if (PageChangedEvent != null)
            {
                PageChangedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Protected attribute that holds data of event that was initial touch point
        /// </summary>
        protected TouchPoint touchStart;
        /// <summary>
        /// Protected attribute that holds data of event that was touch point
        /// after necessary time step
        /// </summary>
        protected TouchPoint touchCurrent;

        /// <summary>
        /// Protected attribute that holds number of tile per page
        /// </summary>
        protected int numberOfTilesPerPage;

        /// <summary>
        /// Protected attribute that holds number of all given tiles
        /// </summary>
        protected int numberOfTiles;

        /// <summary>
        /// Protected attribute that is used to quit current page swipe recognition
        /// when user is already switching pages
        /// </summary>
        protected bool alreadySwiped;

        /// <summary>
        /// Reference to top page transformation data
        /// </summary>
        protected TranslateTransform prevPageTransformation;
        /// <summary>
        /// Reference to main page transformation data
        /// </summary>
        protected TranslateTransform curPageTransformation;
        /// <summary>
        /// Reference to bottom page transformation data
        /// </summary>
        protected TranslateTransform nextPageTransformation;

        /// <summary>
        /// Default constructor that initializes all transformation matrices
        /// and sets displayed page index to zero.
        /// </summary>
        public Gallery() : base()
        {
            /// Set property defaults
            RowCount = 1;
            ColumnCount = 1;
            AnimationTime = 0.5;
            SwipeLength = 200;
            DisplayedPageIndex = 0;
            alreadySwiped = false;
            InitializeComponent();
            Content = new ObservableCollection<UIElement>();
        }

        #region UTILITY

        /// <summary>
        /// Switches to the next page
        /// </summary>
        public void nextPage(bool animated = true)
        {
            showPage(1, animated);
        }

        /// <summary>
        /// Switches to the previous page
        /// </summary>
        public void previousPage(bool animated = true)
        {
            showPage(-1, animated);
        }

        /// <summary>
        /// Switches to the specified page
        /// </summary>
        public void goToPage(int pageIndex, bool animated = true)
        {
            showPage(pageIndex - DisplayedPageIndex, animated);
        }

        #endregion

        #region GENERATING UI


        /// <summary>
        /// Generates and adds pages to the canvas based on RowCount, ColumnCount and Content properties.
        /// </summary>
        private void loadGallery()
        {

            /// Error checking
            if (page_canvas != null && Content == null)
            {
                clearGallery();
                return;
            }

            if (RowCount < 1 || ColumnCount < 1 || Content == null)
            {
                return;
            }

            /// save the number of content items to properly hide next/prev buttons when not needed
            numberOfTiles = Content.Count;
            clearGallery();

            /// Add pages for all elements of Content
            for (int i = 0; i < numberOfTiles; i += numberOfTilesPerPage)
            {
                page_canvas.Children.Add(getNewPage(i));
                GalleryRadioButtonGroup.Children.Add(getNewRadioButton(i));
            }
            updateVisibility();
            updateButtonPositions();
            updatePagePositions(false);
        }

        /// <summary>
        /// Creates a Grid container and fills it with content items that should be displayed
        /// on the page index specified by pageIndex param.
        /// </summary>
        /// <param name="pageIndex">index of page that's going to be created</param>
        /// <returns>Gallery with all 'content' items displayed on page number 'pageIndex'</returns>
        private Grid getNewPage(int pageIndex)
        {
            Grid page = new Grid();
            if (Content.Count == 0 || Content == null)
            {
                return page;
            }

            /// Create columns for this page
            for (int columns = 0; columns < ColumnCount; columns++)
            {
                page.ColumnDefinitions.Add(new ColumnDefinition());
            }
            /// Create rows for this page
            for (int rows = 0; rows < RowCount; rows++)
            {
                page.RowDefinitions.Add(new RowDefinition());
            }

            /// Make sure that the grid will be fully adjusted to all Panel children
            page_canvas.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            /// Add all content items to all pages
            /// Iterate through the content items assigning them to grid slots
            for (int position = 0; position < numberOfTilesPerPage; position++)
            {

                /// Unless we have more elements than pages times tiles per page
                /// we don't duplicate elements
                if (pageIndex + position >= numberOfTiles)
                {
                    break;
                }

                UIElement element = Content[position + pageIndex];
                Grid.SetRow(element, position / ColumnCount);
                Grid.SetColumn(element, position % ColumnCount);
                page.Children.Add(element);
            }

            return page;
        }

        /// <summary>
        /// Creates a RadioButton control with index of page specified by pageIndex param.
        /// </summary>
        /// <param name="pageIndex">index of page that's going to be created</param>
        /// <returns>RadioButton control initialized with index of page number 'pageIndex'</returns>
        private RadioButton getNewRadioButton(int pageIndex)
        {
            RadioButton radioButton = new RadioButton() { Tag = (pageIndex / numberOfTilesPerPage).ToString() };
            radioButton.Checked += On_RadioButton_Checked;
            return radioButton;
        }

        #endregion

        #region DISPLAYING UI

        /// <summary>
        /// Updates all controls' visibility
        /// </summary>
        private void updateVisibility()
        {
            updateRadioButtonVisibility();
            updateNavigationButtonVisibility();
            updatePageVisibility();
        }

        /// <summary>
        /// Shows all radio buttons that represent current gallery pages.
        /// If there is only one page, they are hidden.
        /// </summary>
        private void updateRadioButtonVisibility()
        {
            /// If there is only one page or DisplayRadioButtons is false, hide radio buttons by setting theirs visibility to Hidden
            if (numberOfTiles <= numberOfTilesPerPage || DisplayRadioButtons == false)
            {
                GalleryRadioButtonGroup.Visibility = Visibility.Hidden;
            }
            else
            {
                GalleryRadioButtonGroup.Visibility = Visibility.Visible;
            }

            /// Go through all radio buttons and select those, that represent currently visible page
            for (int i = 0; i < GalleryRadioButtonGroup.Children.Count; i++)
            {
                RadioButton radioButton = GalleryRadioButtonGroup.Children[i] as RadioButton;
                if (i == DisplayedPageIndex)
                {
                    radioButton.IsChecked = true;
                }
                else
                {
                    radioButton.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Changes images of navigation buttons.
        /// If there is only one page, they are hidden.
        /// Navigation buttons have one type of image in active mode
        /// and other when they are inactive, 
        /// for a better UI experience.
        /// </summary>
        private void updateNavigationButtonVisibility()
        {

            if (numberOfTiles <= numberOfTilesPerPage || DisplayNavigationButtons == false)
            {
                prev_button.Visibility = Visibility.Hidden;
                next_button.Visibility = Visibility.Hidden;
                return;
            }

            if (DisplayedPageIndex == 0 && IsCircling == false)
            {
                prev_button.Style = NavigationButtonDisabledStyle;
            }
            else
            {
                prev_button.Style = NavigationButtonEnabledStyle;
            }

            if (DisplayedPageIndex == page_canvas.Children.Count - 1 && IsCircling == false)
            {
                next_button.Style = NavigationButtonDisabledStyle;
            }
            else
            {
                next_button.Style = NavigationButtonEnabledStyle;
            }

            prev_button.Visibility = Visibility.Visible;
            next_button.Visibility = Visibility.Visible;
            return;
        }

        /// <summary>
        /// Hides pages that are not currently displayed.
        /// </summary>
        private void updatePageVisibility()
        {
            if (page_canvas.Children == null || page_canvas.Children.Count == 0)
            {
                return;
            }

            int? prev = getIndexByOffset(-1);
            int? next = getIndexByOffset(1);

            /// Make sure all pages are the right size
            for (int i = 0; i < page_canvas.Children.Count; i++)
            {
                (page_canvas.Children[i] as Grid).Width = page_canvas.ActualWidth;
                (page_canvas.Children[i] as Grid).Height = page_canvas.ActualHeight;

                if (i == DisplayedPageIndex)
                {
                    page_canvas.Children[i].Visibility = Visibility.Visible;
                }
                else if (prev != null && prev.Value == i)
                {
                    page_canvas.Children[i].Visibility = Visibility.Visible;
                }
                else if (next != null && next.Value == i)
                {
                    page_canvas.Children[i].Visibility = Visibility.Visible;
                }
                else
                {
                    page_canvas.Children[i].Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Returns an index of a page with offset 'offset' from the currently displayed page.
        /// </summary>
        /// <returns>Index of a page with offset 'offset' from the currently displayed page or null if not exists.</returns>
        private int? getIndexByOffset(int offset)
        {
            int nextIndex = DisplayedPageIndex + offset;

            /// User is going right||left within page number range
            if (nextIndex >= 0 && nextIndex < page_canvas.Children.Count)
            {
                return nextIndex;
            }

            /// Check if page switching is circular, if it's not then just return
            if (IsCircling == false)
            {
                return null;
            }

            /// Only limited pages quantity can be swiped (try next-previous-next-previous)
            if (nextIndex >= page_canvas.Children.Count)
            {
                for (; nextIndex >= page_canvas.Children.Count; nextIndex = nextIndex - page_canvas.Children.Count) ;
                return nextIndex;
            }

            /// User is going left and page number is negative
            if (nextIndex < 0)
            {
                while (nextIndex < 0)
                {
                    nextIndex = nextIndex + page_canvas.Children.Count;
                }
                return nextIndex;
            }
            return null;
        }

        /// <summary>
        /// Puts navigation buttons in the specified spot regarding to
        /// the NavigationButtonPosition setting.
        /// </summary>
        private void updateButtonPositions()
        {
            /// By default, the primary grid has three columns (two for buttons and one for gallery - see xaml)
            /// and two rows (one for gallery and one for radio buttons - see xaml)

            if (NavigationButtonPosition == GalleryButtonPosition.Beside)
            {
                Grid.SetColumn(page_canvas, 1);
                Grid.SetColumnSpan(page_canvas, 1);
            }

            if (NavigationButtonPosition == GalleryButtonPosition.OnTop)
            {
                Grid.SetColumn(page_canvas, 0);
                Grid.SetColumnSpan(page_canvas, 3);
            }

            if (RadioButtonPosition == GalleryButtonPosition.Beside)
            {
                Grid.SetRowSpan(prev_button, 1);
                Grid.SetRowSpan(next_button, 1);
                Grid.SetRowSpan(page_canvas, 1);
            }

            if (RadioButtonPosition == GalleryButtonPosition.OnTop)
            {
                Grid.SetRowSpan(prev_button, 2);
                Grid.SetRowSpan(next_button, 2);
                Grid.SetRowSpan(page_canvas, 2);
            }
        }

        /// <summary>
        /// This function handles the entire process of sorting out
        /// which pages should be shown (like circling) and where they should
        /// be placed, no matter whether swiping is done by touch or via buttons.
        /// </summary>
        /// <param name="animated">whether it's resorting pages on release or switch via buttons (true) or not (false)</param>
        private void updatePagePositions(bool animated = false)
        {
            /// Error checking
            if (page_canvas.Children == null || page_canvas.Children.Count <= 1 || isAnimationRunning())
            {
                return;
            }

            /// Find how much user has gone
            double offsetX = 0;
            if (touchCurrent != null && touchStart != null)
            {
                offsetX = touchCurrent.Position.X - touchStart.Position.X;
            }

            /// Set the the new main page index
            DisplayedPageIndex = getIndexByOffset(0).Value;

            /// Get previous&&next page indices
            int? prev = getIndexByOffset(-1);
            int? next = getIndexByOffset(1);

            if (animated)
            {
                double animationTime = Math.Abs(offsetX / page_canvas.ActualWidth) * AnimationTime;

                DoubleAnimation prevPageAnimation = null,
                                curPageAnimation = null,
                                nextPageAnimation = null;

                /// left page
                if (prev != null && Canvas.GetLeft(page_canvas.Children[prev.Value]) != -page_canvas.ActualWidth)
                {
                    var page = page_canvas.Children[prev.Value] as Grid;
                    prevPageTransformation = new TranslateTransform();
                    page.RenderTransform = prevPageTransformation;

                    prevPageAnimation =
                        new DoubleAnimation()
                            {
                                From = -offsetX + Canvas.GetLeft(page) + page_canvas.ActualWidth,
                                To = 0 - offsetX,
                                Duration = TimeSpan.FromSeconds(animationTime),
                                EasingFunction = EasingFunction
                            };

                    prevPageAnimation.Completed += (s, e) => 
                    {
                        page.RenderTransform = null;
                        prevPageTransformation.BeginAnimation(TranslateTransform.XProperty, null);
                        updatePagePositions(false);
                    };
                }

                /// center page
                if (Canvas.GetLeft(page_canvas.Children[DisplayedPageIndex]) != 0)
                {
                    var page = page_canvas.Children[DisplayedPageIndex] as Grid;
                    curPageTransformation = new TranslateTransform();
                    page.RenderTransform = curPageTransformation;

                    curPageAnimation =
                        new DoubleAnimation()
                            {
                                From = Canvas.GetLeft(page) - offsetX,
                                To = 0 - offsetX,
                                Duration = TimeSpan.FromSeconds(animationTime),
                                EasingFunction = EasingFunction
                            };

                    curPageAnimation.Completed += (s, e) =>
                        {
                            page.RenderTransform = null;
                            curPageTransformation.BeginAnimation(TranslateTransform.XProperty, null);
                            updatePagePositions(false);
                        };
                }

                 /// right page
                if (next != null &&
                    Canvas.GetLeft(page_canvas.Children[next.Value]) != page_canvas.ActualWidth)
                {
                    var page = page_canvas.Children[next.Value] as Grid;
                    nextPageTransformation = new TranslateTransform();
                    page.RenderTransform = nextPageTransformation;

                    nextPageAnimation =
                        new DoubleAnimation()
                            {
                                From = -offsetX + Canvas.GetLeft(page) - page_canvas.ActualWidth,
                                To = 0 - offsetX,
                                Duration = TimeSpan.FromSeconds(animationTime),
                                EasingFunction = EasingFunction
                            };

                    nextPageAnimation.Completed += (s, e) =>
                        {
                            page.RenderTransform = null;
                            nextPageTransformation.BeginAnimation(TranslateTransform.XProperty, null);
                            updatePagePositions(false);
                        };
                }

                if (isAnimationRunning())
                {
                    return;
                }

                if (prevPageTransformation != null && prevPageAnimation != null)
                {
                    prevPageTransformation.BeginAnimation(TranslateTransform.XProperty, prevPageAnimation);
                }

                if (curPageTransformation != null && curPageAnimation != null)
                {
                    curPageTransformation.BeginAnimation(TranslateTransform.XProperty, curPageAnimation);
                }

                if (nextPageTransformation != null && nextPageAnimation != null)
                {
                    nextPageTransformation.BeginAnimation(TranslateTransform.XProperty, nextPageAnimation);
                }
            }
            else
            {
                if (prev != null)
                {
                    /// Set to 'place' the left page before the current (pleft = pcurrent - pwidth)
                    page_canvas.Children[prev.Value].SetValue(Canvas.LeftProperty, -page_canvas.ActualWidth - offsetX);
                }

                /// Set the current page
                page_canvas.Children[DisplayedPageIndex].SetValue(Canvas.LeftProperty, 0 - offsetX);

                if (next != null)
                {
                    /// Set to 'place' the right page Next to the current (pright = pcurrent + pwidth)
                    page_canvas.Children[next.Value].SetValue(Canvas.LeftProperty, page_canvas.ActualWidth - offsetX);
                }
            }
        }

        /// <summary>
        /// Helper function to help determine whether there exists a pages
        /// page sorting animation at the moment.
        /// </summary>
        /// <returns></returns>
        private bool isAnimationRunning()
        {
            /// Return if any of the transformation matrices are in animation process
            if (prevPageTransformation != null && prevPageTransformation.HasAnimatedProperties)
            {
                return true;
            }
            if (curPageTransformation != null && curPageTransformation.HasAnimatedProperties)
            {
                return true;
            }
            if (nextPageTransformation != null && nextPageTransformation.HasAnimatedProperties)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets rid of all pages and RadioButton controls.
        /// </summary>
        private void clearGallery()
        {
            foreach (var element in page_canvas.Children)
            {
                var pageChildrenContainer = element as Grid;
                if (pageChildrenContainer != null)
                {
                    pageChildrenContainer.Children.Clear();
                }
            }
            page_canvas.Children.Clear();
            GalleryRadioButtonGroup.Children.Clear();
        }

        /// <summary>
        /// Switches pages from current to current+1 (on animationTime),
        /// from current+1 to current+2 (on animationTime / 2)
        /// and from current+2 to current+3 (on animationTime / 4).
        /// Also invokes updateVisibility() method on finish.
        /// </summary>
        /// <param name="offset">Offset from current page</param>
        /// <param name="animationTime">In seconds, how much time the animation should take.
        /// If param value is set to -1, AnimationTime dependency property will be used instead.</param>
        private void switchPages(int offset, double animationTime = -1)
        {
            /// Error checking
            if (offset == 0)
            {
                return;
            }

            if (isAnimationRunning()) return;

            /// There are no pages to animate
            if (page_canvas.Children.Count <= 1)
            {
                return;
            }

            if (animationTime == -1.0)
            {
                /// Time scales proportionally to the distance between visible page and a page that we want to see.
                animationTime = AnimationTime / Math.Abs(offset);
            }

            int modulo = 0;

            /// Limit scrolling to one-two-three pages at a time
            if (offset < -1)
            {
                modulo = offset + 1;
                offset = -1;
            }

            if (offset > 1)
            {
                modulo = offset - 1;
                offset = 1;
            }

            /// Get index of page that we actually want to switch
            int? nextIndex = getIndexByOffset(offset);

            /// There's no more pages
            if (nextIndex == null)
            {
                return;
            }


            IEasingFunction easingFunction;
            if (modulo == 0)
            {
                easingFunction = EasingFunction;
            }
            else
            {
                easingFunction = null;
            }

            /// Find how much user has gone
            double offsetX = 0;
            if (touchCurrent != null && touchStart != null)
            {
                offsetX = touchCurrent.Position.X - touchStart.Position.X;
            }

            animationTime = animationTime * (1 - (Math.Abs(offsetX) / page_canvas.ActualWidth));

            /// Do the animation
            Grid currentPage = page_canvas.Children[DisplayedPageIndex] as Grid;
            Grid nextPage = page_canvas.Children[nextIndex.Value] as Grid;

            /// There are only two pages and they have switched positions
            if (page_canvas.Children.Count == 2 && offset < 0)
            {
                Canvas.SetLeft(nextPage, -page_canvas.ActualWidth + offsetX);
            }

            nextPageTransformation = new TranslateTransform();
            nextPage.RenderTransform = nextPageTransformation;

            DoubleAnimation nextPageAnimation =
                new DoubleAnimation()
                    {
                        From = -offsetX + Canvas.GetLeft(nextPage) + page_canvas.ActualWidth * (-offset / Math.Abs(offset)),
                        To = page_canvas.ActualWidth * (-offset / Math.Abs(offset)) - offsetX,
                        Duration = TimeSpan.FromSeconds(animationTime),
                        EasingFunction = easingFunction
                    };

            nextPageAnimation.Completed += (s, e) =>
                                           {
                                               nextPage.RenderTransform = null;
                                               nextPageTransformation.BeginAnimation(TranslateTransform.XProperty, null);

                                               updatePagePositions(false);
                                               updateVisibility();
                                           };

            curPageTransformation = new TranslateTransform();
            currentPage.RenderTransform = curPageTransformation;

            DoubleAnimation curPageAnimation =
                new DoubleAnimation()
                {
                    From = Canvas.GetLeft(currentPage) - offsetX,
                    To = page_canvas.ActualWidth * (-offset / Math.Abs(offset)) - offsetX,
                    Duration = TimeSpan.FromSeconds(animationTime),
                    EasingFunction = easingFunction
                };

            curPageAnimation.Completed += (s, e) =>
                                           {
                                               currentPage.RenderTransform = null;
                                               DisplayedPageIndex = nextIndex.Value;
                                               curPageTransformation.BeginAnimation(TranslateTransform.XProperty, null);

                                               updatePagePositions(false);
                                               updateVisibility();
                                               if (modulo != 0)
                                               {
                                                   switchPages(modulo, animationTime / 2);
                                               }

                                           };

            if (isAnimationRunning())
            {
                return;
            }

            nextPageTransformation.BeginAnimation(TranslateTransform.XProperty, nextPageAnimation);
            curPageTransformation.BeginAnimation(TranslateTransform.XProperty, curPageAnimation);
        }

        /// <summary>
        /// Switches pages from current to current+1, if animated is false
        /// or with animation smoothing if true.
        /// Sets the pages to their valid positions as well.
        /// </summary>
        /// <param name="offset">Offset from current page</param>
        /// <param name="animated">If true, animated. Else not.</param>
        private void showPage(int offset, bool animated)
        {
            /// Animate if needed
            if (animated)
            {
                switchPages(offset);
            }
            else if (page_canvas.Children.Count > 1 && getIndexByOffset(offset) is int nextIndex)
            {
                /// Past the first or last page only a circling gallery wraps; otherwise it stays
                DisplayedPageIndex = nextIndex;
                updatePagePositions(false);
            }
        }

        #endregion

        #region CALLBACKS

        /// <summary>
        /// Event callbacks to properly handle various events and state changes
        /// Events include control loading, content changes, settings changes, RadioButton states & more
        /// </summary>
        /// <param name="d">DependencyObject that has its state changed</param>
        /// <param name="e">Settings change event arguments</param>
        private static void OnDisplayedPageIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updatePagePositions(false);
                gallery.updatePageVisibility();
                gallery.updateRadioButtonVisibility();
                gallery.RaisePageChangedEvent();
            }
        }

        /// <summary>
        /// Done so that gallery could update its view on every change in Content
        /// </summary>
        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.loadGallery();
            }
        }

        /// <summary>
        /// On RowCount change we need to update the 'number of tiles per page'.
        /// If this number is lower than previous one,
        /// user may stay in page index that is not valid. We need to check this as well.
        /// </summary>
        private static void OnRowCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                Object value = e.NewValue;
                int newRowCountValue;
                if (value is int)
                {
                    newRowCountValue = (int)value;
                    if (newRowCountValue < 1)
                    {
                        newRowCountValue = 1;
                    }

                    gallery.numberOfTilesPerPage = gallery.ColumnCount * newRowCountValue;
                    if (gallery.numberOfTilesPerPage > 0 && gallery.numberOfTiles > 0 &&
                            gallery.DisplayedPageIndex >= (gallery.numberOfTiles + gallery.numberOfTilesPerPage - 1) / gallery.numberOfTilesPerPage)
                    {
                        gallery.DisplayedPageIndex = (gallery.numberOfTiles - 1) / gallery.numberOfTilesPerPage;
                    }
                    gallery.loadGallery();
                }
            }
        }

        /// <summary>
        /// On ColumnCount change we need to update the 'number of tiles per page'.
        /// If this number is lower than previous one,
        /// user may stay in page index that is not valid. We need to check this as well.
        /// </summary>
        private static void OnColumnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                Object value = e.NewValue;
                int newColumnCountValue;
                if (value is int)
                {
                    newColumnCountValue = (int)value;
                    if (newColumnCountValue < 1)
                    {
                        newColumnCountValue = 1;
                    }

                    gallery.numberOfTilesPerPage = gallery.RowCount * newColumnCountValue;
                    if (gallery.numberOfTilesPerPage > 0 && gallery.numberOfTiles > 0 &&
                            gallery.DisplayedPageIndex >= (gallery.numberOfTiles + gallery.numberOfTilesPerPage - 1) / gallery.numberOfTilesPerPage)
                    {
                        gallery.DisplayedPageIndex = (gallery.numberOfTiles - 1) / gallery.numberOfTilesPerPage;
                    }
                    gallery.loadGallery();
                }
            }
        }

        private static void OnNavigationButtonDisabledStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateNavigationButtonVisibility();
            }
        }

        private static void OnNavigationButtonEnabledStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateNavigationButtonVisibility();
            }
        }

        private static void OnLeftNavigationButtonContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.prev_button.Content = gallery.LeftNavigationButtonContent;
                gallery.updateNavigationButtonVisibility();
            }
        }

        private static void OnRightNavigationButtonContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.next_button.Content = gallery.RightNavigationButtonContent;
                gallery.updateNavigationButtonVisibility();
            }
        }

        /// <summary>
        /// Changes navigation buttons images. Useful only if IsCircling is true.
        /// </summary>
        private static void OnIsCirclingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.next_button.Content = gallery.RightNavigationButtonContent;
                gallery.updateNavigationButtonVisibility();
            }
        }

        private static void OnRadioButtonStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateRadioButtonVisibility();
            }
        }

        private static void OnDisplayRadioButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateRadioButtonVisibility();
            }
        }

        private static void OnDisplayNavigationButtonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateNavigationButtonVisibility();
            }
        }

        private static void OnNavigationButtonPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateButtonPositions();
            }
        }

        private static void OnRadioButtonPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateButtonPositions();
            }
        }

        private static void OnNavigationButtonWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateVisibility();
                gallery.updatePagePositions(false);
            }
        }

        private static void OnRadioButtonGroupHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gallery gallery = d as Gallery;
            if (gallery != null)
            {
                gallery.updateVisibility();
                gallery.updatePagePositions(false);
            }
        }

        /// <summary>
        /// Callback that responds to clicking on left navigation button
        /// and makes sure the switch is ensured proper.
        /// </summary>
        private void On_Prev_Button_Click(object sender, RoutedEventArgs e)
        {
            switchPages(-1);
        }

        /// <summary>
        /// Callback that responds to clicking on right navigation button
        /// and makes sure the switch is ensured proper.
        /// </summary>
        private void On_Next_Button_Click(object sender, RoutedEventArgs e)
        {
            switchPages(1);
        }

        /// <summary>
        /// Callback that gets called every time a RadioButton control
        /// changes its state and responds adequately.
        /// </summary>
        private void On_RadioButton_Checked(object sender, EventArgs e)
        {
            updateRadioButtonVisibility();

            RadioButton rb = sender as RadioButton;
            if (rb == null)
            {
                return;
            }

            /// Calculcate the offset from displayed page and page represented by changed radioButton
            int offsetFromActual = 0;
            offsetFromActual = int.Parse(rb.Tag.ToString()) - DisplayedPageIndex;

            switchPages(offsetFromActual);
        }

        #endregion

        #region TOUCH EVENT HANDLING

        /// <summary>
        /// Touch callback from TouchDown.
        /// Sets touchStart reference to the first method argument.
        /// </summary>
        private void On_TouchDown(object sender, TouchEventArgs e)
        {
            alreadySwiped = false;
            touchStart = e.GetTouchPoint(this);
        }

        /// <summary>
        /// Touch callback from TouchMove that updates touchCurrent reference
        /// with TouchPoint data from method argument.
        /// </summary>
        private void On_TouchMove(object sender, TouchEventArgs e)
        {
            /// TouchDown was not noticed
            if (touchStart == null)
            {
                return;
            }

            /// Do not allow user to swipe twice
            if (alreadySwiped == false && isAnimationRunning() == false)
            {
                touchCurrent = e.GetTouchPoint(this);

                int? prev = getIndexByOffset(-1);
                int? next = getIndexByOffset(1);

                if (prev != null)
                {
                    if (page_canvas.Children.Count > 2 || touchCurrent.Position.X - touchStart.Position.X > 0)
                    {
                        /// Set to 'place' the left page before the current (pleft = pcurrent - pwidth)
                        page_canvas.Children[prev.Value].SetValue(
                            Canvas.LeftProperty,
                            touchCurrent.Position.X - touchStart.Position.X - (page_canvas.Children[prev.Value] as Grid).ActualWidth);
                    }
                }
                /// Set the current page
                page_canvas.Children[DisplayedPageIndex].SetValue(
                    Canvas.LeftProperty,
                    touchCurrent.Position.X - touchStart.Position.X);

                if (next != null)
                {
                    if (page_canvas.Children.Count > 2 || touchCurrent.Position.X - touchStart.Position.X < 0)
                    {
                        /// Set to 'place' the right page Next to the current (pright = pcurrent + pwidth)
                        page_canvas.Children[next.Value].SetValue(
                            Canvas.LeftProperty,
                            touchCurrent.Position.X - touchStart.Position.X + (page_canvas.Children[next.Value] as Grid).ActualWidth);
                    }
                }

                if (touchCurrent.Position.X > touchStart.Position.X + SwipeLength)
                {
                    alreadySwiped = true;
                    switchPages(-1);
                }

                if (touchCurrent.Position.X < touchStart.Position.X - SwipeLength)
                {
                    alreadySwiped = true;
                    switchPages(1);
                }

            }
        }

        /// <summary>
        /// Called when user removes finger from the touch screen.
        /// </summary>
        private void On_TouchUp(object sender, TouchEventArgs e)
        {
            updatePagePositions(true);
            alreadySwiped = false;
            touchStart = null;
        }

        #endregion

        #region CONTROL EVENT CALLBACKS

        private void Page_canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (Grid grid in page_canvas.Children)
            {
                grid.Width = e.NewSize.Width;
                grid.Height = e.NewSize.Height;
            }
            updateVisibility();
            updatePagePositions(false);
        }

        private void page_canvas_Loaded(object sender, RoutedEventArgs e)
        {
            updatePageVisibility();
            updatePagePositions(false);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            updatePagePositions(false);
        }

        private void Grid_TouchLeave(object sender, TouchEventArgs e)
        {
            if (alreadySwiped == false && isAnimationRunning() == false)
            {
                updatePagePositions(true);
            }
            touchStart = null;
        }

        /// <summary>
        /// Makes sure we don't forget to call loadGallery() when it loads.
        /// </summary>
        /// <param name="sender">The object who calls this event handler.</param>
        /// <param name="e">Ignored.</param>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationButtonPosition = GalleryButtonPosition.Beside;
            RadioButtonPosition = GalleryButtonPosition.Beside;
            loadGallery();
        }

        /// <summary>
        /// Handler for Content.CollectionChanged
        /// </summary>
        private void OnContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            loadGallery();
        }

        #endregion
    }
}
