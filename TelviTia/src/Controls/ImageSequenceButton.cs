using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TelviTia.Common.Utilities;

namespace TelviTia.Controls
{
    /// <summary>
    /// Image button that plays an animated sequence of images when clicked
    /// </summary>
    public class ImageSequenceButton : ImageButton
    {
        #region Dependency Properties

        public static readonly DependencyProperty SequencePositionProperty
            = DependencyProperty.Register("SequencePosition", typeof(Int32), typeof(ImageSequenceButton));

        public static readonly DependencyProperty AnimationIntervalProperty
            = DependencyProperty.Register("AnimationInterval", typeof(TimeSpan), typeof(ImageSequenceButton),
                                               new PropertyMetadata(OnAnimationIntervalChanged));

        /// <summary>
        /// Gets or sets the animation sequence segment time.
        /// </summary>
        public TimeSpan AnimationInterval
        {
            get { return (TimeSpan)GetValue(AnimationIntervalProperty); }
            set { SetValue(AnimationIntervalProperty, value); }
        }

        public static readonly DependencyProperty ImageSequenceProperty
            = DependencyProperty.Register("ImageSequence", typeof(string), typeof(ImageSequenceButton), new PropertyMetadata(OnImageSequenceChanged));

        /// <summary>
        /// Gets or sets the image sequence to use for animation.  Images will be imported on the format
        /// \lib\resource\images\{0}.png where {0} is the sequencial number of the image.  Currently,
        /// only PNG format is supported
        /// Use a custom string format with {0} to denote the image sequence number in the ImageSequence Example: "sequence_{0}"
        /// </summary>
        public string ImageSequence
        {
            get { return (string)GetValue(ImageSequenceProperty); }
            set { SetValue(ImageSequenceProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called when the animation is started
        /// </summary>
        public event EventHandler AnimationStarted;

        /// <summary>
        /// Called when the animation is stopped
        /// </summary>
        public event EventHandler AnimationStopped;

        /// <summary>
        /// Called when the animation is finished
        /// </summary>
        public event EventHandler AnimationFinished;

        #endregion

        #region Public Attributes

        /// <summary>
        /// Gets the index of the current animation position in the sequence
        /// </summary>
        public int SequencePosition { get { return currentIndex; } }

        #endregion

        #region Protected Attributes

        protected DispatcherTimer animationTimer = new DispatcherTimer(DispatcherPriority.Render);
        protected List<BitmapSource> imageSequence = new List<BitmapSource>();
        protected int currentIndex = 0;
        protected Image image;

        #endregion

        #region Constructor

        public ImageSequenceButton()
        {
            // Add framework event handlers
            this.Loaded += ImageSequenceButton_Loaded;

            animationTimer.Interval = TimeSpan.FromMilliseconds(30);
            animationTimer.Tick += updateAnimationTimer_Tick;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the animation
        /// </summary>
        public virtual void Play()
        {
            currentIndex = 0;
            animationTimer.Start();
            if (AnimationStarted != null)
                AnimationStarted(this, new EventArgs());
        }

        /// <summary>
        /// Stops the animation at its current position
        /// </summary>
        public virtual void Stop()
        {
            animationTimer.Stop();
            if (AnimationStopped != null)
                AnimationStopped(this, new EventArgs());
        }

        #endregion

        #region Protected Methods

        protected override void OnClick()
        {
            Play();
            base.OnClick();
        }

        #endregion

        #region Event Handlers

        protected virtual void ImageSequenceButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Get reference to XAML image control
            image = (Image)Template.FindName("image", this);
        }

        protected virtual void updateAnimationTimer_Tick(object sender, EventArgs e)
        {
            if (currentIndex == imageSequence.Count)
            {
                // Stop animation
                Stop();
                // Reset sequence position
                currentIndex = 0;
                // Call completed callback
                if (AnimationFinished != null)
                    AnimationFinished(sender, e);
                return;
            }

            if (image != null && currentIndex >= 0)
            {
                image.Source = imageSequence[currentIndex];
                ++currentIndex;
            }
        }

        #endregion

        #region Static Dependency Callbacks

        private static void OnAnimationIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var target = d as ImageSequenceButton;
                target.animationTimer.Interval = (TimeSpan)e.NewValue;
            }
        }

        private static void OnImageSequenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                var target = d as ImageSequenceButton;
                target.imageSequence.Clear();

                // Work off a default sequence limit of 10,000
                string imgSequence = (string)e.NewValue;
                for (int i = 0; i < 10000; ++i)
                {
                    try
                    {
                        // Get image URI
                        Uri uri = Utils.getAbsoluteResourceUri(string.Format(imgSequence, i));

                        // Load the UriBitmap
                        BitmapImage imgBitmap = new BitmapImage();
                        imgBitmap.BeginInit();
                        imgBitmap.CacheOption = BitmapCacheOption.OnLoad;
                        imgBitmap.CreateOptions = BitmapCreateOptions.None;
                        imgBitmap.UriSource = uri;
                        imgBitmap.EndInit();
                        imgBitmap.Freeze();

                        // Add it to the sequence
                        target.imageSequence.Add(imgBitmap);
                    }
                    catch (IOException)
                    {
                        // Gracefully ignore anything that isn't found from 0 to completion
                        break;
                    }
                }

            }
        }

        #endregion
    }
}
