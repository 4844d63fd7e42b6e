/*
 * Routes page navigation for one WPF Frame through static methods and blocks history-style
 * movement. init must run first: it stores the frame and two flags, strips the gestures bound to
 * the global navigation commands, and hooks the frame so Back and Forward requests are cancelled.
 * Each navigate call then may reset the idle counter and log the target. After that it asks the
 * source page's NavigationService to move.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

using TelviTia.Shepherd.Logging;
using TelviTia.Common.IdleHandling;

namespace TelviTia.Common.Navigation
{
    public static class NavigationController
    {    
        public static bool LogNavigations { get; set; }
        public static bool ResetIdleOnNavigation { get; set; }
        public static Frame Frame { get; private set; }

        /// <summary>
        /// The gesture clearing affects the whole process, because NavigationCommands are shared
        /// static commands, so keys such as Alt+Left stop working in every window, not just this
        /// frame.
        /// </summary>
        public static void init(Frame frame, bool logNavigate = true, bool useIdleController = true)
        {
            NavigationController.LogNavigations = logNavigate;
            NavigationController.ResetIdleOnNavigation = useIdleController;
            NavigationController.Frame = frame;   
            NavigationController.clearNavigationInputGestures();
            NavigationController.disableBackForwardNavigation(NavigationController.Frame);
        }

        [Obsolete("Don't use this, as this will keep a reference to dynamically created child elements and will cause a memory leak if those aren't removed manually." +
            "See https://git.example/wpf-img-source-mem-test.git for test cases and details.")]
        public static void navigate(Page from, object to)
        {
            if(ResetIdleOnNavigation)
            {
                IdleController.reset();
            }
            if(LogNavigations)
            {
                Log.Info("Navigate to: " + to.GetType().ToString());
            }

            // Navigation is quietly skipped when the source page is null, not yet loaded or not
            // hosted by a navigator, even though the idle reset and log line have already run.
            if(from != null
                && from.IsLoaded
                && from.NavigationService != null)
            {            
                from.NavigationService.Navigate(to);
            }
        }

        public static void navigate(Page from, Uri to)
        {
            if (ResetIdleOnNavigation)
            {
                IdleController.reset();
            }
            if (LogNavigations)
            {
                Log.Info("Navigate to: " + to.ToString());
            }

            if (from != null
                && from.IsLoaded
                && from.NavigationService != null)
            {
                from.NavigationService.Navigate(to);
            } 
        }

        public static void clearNavigationInputGestures()
        {
            NavigationCommands.BrowseBack.InputGestures.Clear();
            NavigationCommands.BrowseForward.InputGestures.Clear();
            NavigationCommands.BrowseHome.InputGestures.Clear();    
            NavigationCommands.BrowseStop.InputGestures.Clear();    
            NavigationCommands.FirstPage.InputGestures.Clear();
            NavigationCommands.GoToPage.InputGestures.Clear();
            NavigationCommands.IncreaseZoom.InputGestures.Clear();
            NavigationCommands.DecreaseZoom.InputGestures.Clear();            
            NavigationCommands.LastPage.InputGestures.Clear();
            NavigationCommands.Zoom.InputGestures.Clear();
            NavigationCommands.NextPage.InputGestures.Clear();
            NavigationCommands.PreviousPage.InputGestures.Clear();
            NavigationCommands.Search.InputGestures.Clear();
        }

        public static void disableBackForwardNavigation(Frame frame)
        {
            frame.Navigating += new NavigatingCancelEventHandler((sender, e) =>
            {
                // Cancelling here also blocks Back and Forward started from code, such as
                // NavigationService.GoBack, not only user input; New and Refresh navigations pass
                // through.
                if (e.NavigationMode == NavigationMode.Back || e.NavigationMode == NavigationMode.Forward)
                {
                    e.Cancel = true;
                    return;
                }
            });
        }

    }
}
