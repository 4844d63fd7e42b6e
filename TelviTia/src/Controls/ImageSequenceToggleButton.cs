/*
 * Plays a frame sequence on a templated Image whenever the toggle changes state. Setting
 * ImageSequenceChecked or ImageSequenceUnchecked loads a frozen bitmap list from a numbered name
 * pattern. OnChecked and OnUnchecked restart playback through Play, and a DispatcherTimer shows
 * one frame per tick from the list that matches IsChecked. When the index reaches the list's
 * length, the timer stops and AnimationFinished is raised.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TelviTia.Common.Utilities;

namespace TelviTia.Controls
{
    public class ImageSequenceToggleButton : ImageToggleButton
    {
        public static readonly DependencyProperty SequencePositionProperty =
            DependencyProperty.Register("SequencePosition", typeof(int), typeof(ImageSequenceToggleButton));

        public static readonly DependencyProperty AnimationIntervalProperty =
            DependencyProperty.Register("AnimationInterval", typeof(TimeSpan), typeof(ImageSequenceToggleButton),
                new PropertyMetadata(OnAnimationIntervalChanged));

        public static readonly DependencyProperty ImageSequenceCheckedProperty =
            DependencyProperty.Register("ImageSequenceChecked", typeof(string), typeof(ImageSequenceToggleButton),
                new PropertyMetadata(OnImageSequenceCheckedChanged));

        public static readonly DependencyProperty ImageSequenceUncheckedProperty =
            DependencyProperty.Register("ImageSequenceUnchecked", typeof(string), typeof(ImageSequenceToggleButton),
                new PropertyMetadata(OnImageSequenceUncheckedChanged));

        protected int currentIndex = 0;
        protected Image image;
        /// <summary>
        /// Runs at Render priority; the 30 ms set in the constructor holds until AnimationInterval
        /// changes.
        /// </summary>
        protected DispatcherTimer animationTimer =
            new DispatcherTimer(DispatcherPriority.Render);
        protected List<BitmapSource> imageSequenceChecked = new List<BitmapSource>();
        protected List<BitmapSource> imageSequenceUnchecked = new List<BitmapSource>();

        public event EventHandler AnimationStarted;
        public event EventHandler AnimationStopped;
        public event EventHandler AnimationFinished;

        /// <summary>
        /// Index of the next frame to show; it is 0 before a run and after a run finishes.
        /// </summary>
        public int SequencePosition => currentIndex;

        public TimeSpan AnimationInterval
        {
            get { return (TimeSpan)GetValue(AnimationIntervalProperty); }
            set { SetValue(AnimationIntervalProperty, value); }
        }

        public string ImageSequenceChecked
        {
            get { return (string)GetValue(ImageSequenceCheckedProperty); }
            set { SetValue(ImageSequenceCheckedProperty, value); }
        }

        public string ImageSequenceUnchecked
        {
            get { return (string)GetValue(ImageSequenceUncheckedProperty); }
            set { SetValue(ImageSequenceUncheckedProperty, value); }
        }

        public ImageSequenceToggleButton()
        {
            Loaded += ImageSequenceButton_Loaded;

            animationTimer.Interval = TimeSpan.FromMilliseconds(30);
            animationTimer.Tick += updateAnimationTimer_Tick;
        }

        protected virtual void Play()
        {
            // Starting at 0 means toggling mid-run drops the old sequence and plays the new one
            // from its first frame.
            currentIndex = 0;
            animationTimer.Start();
            AnimationStarted?.Invoke(this, new EventArgs());
        }

        protected virtual void Stop()
        {
            animationTimer.Stop();
            AnimationStopped?.Invoke(this, new EventArgs());
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            // IsChecked already holds the new value here, so the next tick uses the checked list;
            // AnimationStarted fires before base raises Checked.
            Play();
            base.OnChecked(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            Play();
            base.OnUnchecked(e);
        }

        protected virtual void ImageSequenceButton_Loaded(object sender, RoutedEventArgs e)
        {
            // The template must name an Image element "image"; if it is not found now, the tick
            // retries.
            image = (Image)Template.FindName("image", this);
        }

        protected virtual void updateAnimationTimer_Tick(object sender, EventArgs e)
        {
            // While image stays null, frames are neither shown nor advanced, so playback waits for
            // the template.
            if (image == null)
            {
                image = (Image)Template.FindName("image", this);
            }

            // An indeterminate (null) IsChecked uses the unchecked list.
            List<BitmapSource> imageSequence = IsChecked == true
                ? imageSequenceChecked
                : imageSequenceUnchecked;

            // With three frames, ticks one to three show frames 0 to 2. The fourth tick finds
            // index 3 equal to Count and finishes, leaving frame 2 on screen. An empty list
            // finishes on the first tick. Stop raises AnimationStopped first, and
            // AnimationFinished receives the timer, not the button, as sender.
            if (currentIndex == imageSequence.Count)
            {
                Stop();
                currentIndex = 0;
                AnimationFinished?.Invoke(sender, e);
            }
            else if (image != null && currentIndex >= 0)
            {
                image.Source = imageSequence[currentIndex];
                currentIndex++;
            }
        }

        private static void OnAnimationIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Copies each new interval onto the timer, replacing the 30 ms default.
            if (e.NewValue != null)
            {
                (d as ImageSequenceToggleButton).animationTimer.Interval = (TimeSpan)e.NewValue;
            }
        }

        private static void OnImageSequenceCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ImageSequenceToggleButton thisObj = d as ImageSequenceToggleButton;
                updateImageSequence((string)e.NewValue, thisObj.imageSequenceChecked);
            }
        }

        private static void OnImageSequenceUncheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ImageSequenceToggleButton thisObj = d as ImageSequenceToggleButton;
                updateImageSequence((string)e.NewValue, thisObj.imageSequenceUnchecked);
            }
        }

        /// <summary>
        /// Expands namePattern with string.Format for i = 0, 1, 2 and so on; for example,
        /// "btn_{0:D2}.png" gives btn_00.png, then btn_01.png. Clearing first means setting the
        /// property again replaces the frames.
        /// </summary>
        private static void updateImageSequence(string namePattern, List<BitmapSource> imageSequence)
        {
            int maxCount = 10000;
            imageSequence.Clear();
            try
            {
                for (int i = 0; i < maxCount; i++)
                {
                    Uri imageResUri = Utils.getAbsoluteResourceUri(string.Format(namePattern, i));
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad decodes inside EndInit, so a missing frame fails here rather than at
                    // display time; Freeze makes each bitmap immutable.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.None;
                    image.UriSource = imageResUri;
                    image.EndInit();
                    image.Freeze();

                    imageSequence.Add(image);
                }
            }
            catch (System.IO.IOException) { }
        }
    }
}
