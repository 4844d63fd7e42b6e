/*
 * Instance version of the navigation controller that also remembers the last page it navigated to,
 * so callers can navigate without naming the source page. The constructor does the same setup as
 * the static init: it sets the flags, clears the gestures process-wide and adds a handler that
 * cancels Back and Forward on the given frame. SetRoot must supply the first page before
 * navigate(object) is used, because that overload passes the remembered page as the source.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

using TelviTia.Shepherd.Logging;
using TelviTia.Common.IdleHandling;

namespace TelviTia.Common.Navigation
{
    public class NavigationControllerNonStatic
    {
        public bool LogNavigations { get; set; }
        public bool ResetIdleOnNavigation { get; set; }
        public Frame Frame { get; private set; }

        /// <summary>
        /// Source page for navigate(object); it is set by SetRoot and updated only by the
        /// object-target navigate, not by the Uri overload.
        /// </summary>
        private Page last;
        
        public NavigationControllerNonStatic(Frame frame, bool logNavigate = true, bool useIdleController = true) 
        {
            LogNavigations = logNavigate;
            ResetIdleOnNavigation = useIdleController;
            Frame = frame;
            clearNavigationInputGestures();
            disableBackForwardNavigation(Frame);
        }

        public void SetRoot(Page root)
        {
            last = root;
        }

        [Obsolete("Don't use this, as this will keep a reference to dynamically created child elements and will cause a memory leak if those aren't removed manually." +
            "See https://git.example/wpf-img-source-mem-test.git for test cases and details.")]
        public void navigate(Page from, object to)
        {
            if (ResetIdleOnNavigation)
            {
                IdleController.reset();
            }
            if (LogNavigations)
            {
                Log.Info("Navigate to: " + to.GetType().ToString());
            }

            // If the source page is null, unloaded or has no NavigationService, nothing moves and
            // last keeps its old value.
            if (from != null
                && from.IsLoaded
                && from.NavigationService != null)
            {
                // The target must be a Page, or this cast throws before any navigation happens. It
                // is stored before Navigate so that later navigate(object) calls use it as the
                // source.
                last = (Page)to;
                from.NavigationService.Navigate(to);
            }           
        }
        [Obsolete("Don't use this, as this will keep a reference to dynamically created child elements and will cause a memory leak if those aren't removed manually." +
            "See https://git.example/wpf-img-source-mem-test.git for test cases and details.")]
        public void navigate(Object to)
        {
            // If this is called before the previously targeted page has loaded, the IsLoaded check
            // skips the move, though the idle reset and the log line still run.
            navigate(last, to);
        }


        /// <summary>
        /// Uri navigation leaves last untouched, so a following navigate(object) still uses the
        /// page remembered earlier.
        /// </summary>
        public void navigate(Page from, Uri to)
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

        public void clearNavigationInputGestures()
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

        public void disableBackForwardNavigation(Frame frame)
        {
            frame.Navigating += new NavigatingCancelEventHandler((sender, e) =>
            {
                if (e.NavigationMode == NavigationMode.Back || e.NavigationMode == NavigationMode.Forward)
                {
                    e.Cancel = true;
                    return;
                }
            });
        }
        
    }
}
