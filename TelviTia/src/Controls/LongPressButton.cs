using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace TelviTia.Controls
{
    /// <summary>
    /// Provides an command button that looks and handles clicks just like a normal Button instance
    /// but also provides callback registration for handling a click and hold (i.e.  Mouse Down for x amount of time)
    /// to simulate Long Press behavior.
    /// Main difference is the OnClick event will not register a click.  Instead you must register additional
    /// event methods available in this class to register for the click method.  This class was designed to
    /// give you more flexibility with registration of certain events.
    /// </summary>
    public class LongPressButton : Button
    {
        #region Dependency Properties

        public static readonly DependencyProperty LongPressDurationProperty
            = DependencyProperty.Register("LongPressDuration", typeof(TimeSpan), typeof(LongPressButton),
                                          new PropertyMetadata(OnLongPressDurationChanged));

        /// <summary>
        /// Gets or sets the amount of time the button must be clicked and held before the long press mode is invoked.
        /// </summary>
        public TimeSpan LongPressDuration
        {
            get { return (TimeSpan)GetValue(LongPressDurationProperty); }
            set { SetValue(LongPressDurationProperty, value); }
        }

        #endregion

        #region Events

        /// <summary>
        /// Registers a method that is called on the onset of an elapsed mouse/touch down event for a button press.  This method would typically
        /// be used to provide feedback when a button is initially pressed.
        /// </summary>
        public event EventHandler LongPressStarted;

        /// <summary>
        /// Registers a method that is called when the elapsed duration of holding the button down has occurred.  This method would typically be
        /// used to provide long press behavior.
        /// </summary>
        public event EventHandler LongPressElapsed;

        /// <summary>
        /// Registers a method that is called when a button down mouse/touch event had been initiated but then subsequently not held down
        /// for the LongPressDuration time.  This method would typically be used to provide cancellation behavior when a button is held down for a longer press.
        /// </summary>
        public event EventHandler LongPressCancelled;

        #endregion

        #region Protected Attributes

        protected DispatcherTimer longPressTimer = new DispatcherTimer();

        #endregion

        #region Static Dependency Callbacks

        private static void OnLongPressDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as LongPressButton;
            target.longPressTimer.Interval = (TimeSpan)e.NewValue;
        }

        #endregion

        #region Constructor

        public LongPressButton()
        {
            longPressTimer.Tick += (s, e) =>
            {
                longPressTimer.Stop();
                if (LongPressElapsed != null)
                    LongPressElapsed(this, e);
            };
        }

        #endregion

        #region Methods

        protected override void OnClick()
        {
            // DO NOT ALLOW CLICK TO FIRE
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Start the long press timer
            longPressTimer.Start();

            // Raise long press started event
            if (LongPressStarted != null)
                LongPressStarted(this, e);

            // Always set handled to false so it can be re-evaluated for the next button event
            e.Handled = false;
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            // Start the long press timer
            longPressTimer.Start();

            // Raise long press started event
            if (LongPressStarted != null)
                LongPressStarted(this, e);

            // Always set handled to false so it can be re-evaluated for the next button event
            e.Handled = false;
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            // Stop the long press timer; a press that has already elapsed is not cancelled
            bool pending = longPressTimer.IsEnabled;
            longPressTimer.Stop();

            // Raise long press cancelled event
            if (pending && LongPressCancelled != null)
                LongPressCancelled(this, e);

            // Always set handled to false so it can be re-evaluated for the next button event
            e.Handled = false;
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            // Stop the long press timer; a press that has already elapsed is not cancelled
            bool pending = longPressTimer.IsEnabled;
            longPressTimer.Stop();

            // Raise long press cancelled event
            if (pending && LongPressCancelled != null)
                LongPressCancelled(this, e);

            // Always set handled to false so it can be re-evaluated for the next button event
            e.Handled = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Release any capture to elements of parents
            ReleaseMouseCapture();
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            // Release any capture to elements of parents
            ReleaseAllTouchCaptures();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Stop the long press timer; a press that has already elapsed is not cancelled
            bool pending = longPressTimer.IsEnabled;
            longPressTimer.Stop();

            // Raise long press cancelled event
            if (pending && LongPressCancelled != null)
                LongPressCancelled(this, e);
        }

        protected override void OnTouchLeave(TouchEventArgs e)
        {
            // Stop the long press timer; a press that has already elapsed is not cancelled
            bool pending = longPressTimer.IsEnabled;
            longPressTimer.Stop();

            // Raise long press cancelled event
            if (pending && LongPressCancelled != null)
                LongPressCancelled(this, e);
        }

        #endregion
    }
}
