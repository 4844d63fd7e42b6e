/*
 * Copies a native engine's frame buffer into a WPF Image and forwards input to the engine. The
 * constructor starts the engine thread, sizes a WriteableBitmap from the engine's width and
 * height, and hooks Render to CompositionTarget.Rendering. On each WPF frame, Render copies the
 * engine's pixel bytes into the bitmap's back buffer. It then shows the bitmap or, while the
 * RenderIntoImage attached property is true on this control, saves it as a numbered PNG instead.
 * Mouse positions are scaled into engine pixels before they are forwarded, and main-window key
 * codes pass through convertkeysToASCII.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;
using TelviTia.Shepherd.Logging;










namespace TelviTia.Controls
{
    public partial class OpenFrameworksRenderImage : Viewbox
    {

        /// The DependencyProperty for RenderIntoImag.  
        public static readonly DependencyProperty RenderIntoImage =
              DependencyProperty.RegisterAttached("RenderIntoImage", typeof(bool), typeof(OpenFrameworksRenderImage), new PropertyMetadata(false));

        // Sets the Dependency Property value of RenderIntoImage
        public static void SetRenderIntoImage(UIElement element, bool value)
        {
            // Render reads this property from the control itself on every frame through
            // GetRenderIntoImage(this). It is registered without inheritance, so it must be set on
            // this control instance, not on a parent, to switch output to PNG files.
            element.SetValue(RenderIntoImage, value);
        }

        // Gets the Dependency Property value of RenderIntoImage
        public static bool GetRenderIntoImage(UIElement element)
        {
            // Returns false unless the property has been set, per the registered default, so a new
            // control displays frames rather than writing files.
            return (bool)element.GetValue(RenderIntoImage);
        }

        private void InitProperties()
        {
        }

        /// <summary>
        /// Number appended to each saved PNG name. It starts at 0 in the constructor, grows by one
        /// per file and is never reset, so turning RenderIntoImage off and on again continues the
        /// sequence, e.g. output3.png follows output2.png.
        /// </summary>
        int fileCounter;
        // A boolean flag for keeping track of full screen mode
        private Boolean m_bFullscreen;

        #region Import DLL for OF WPF interaction and helper functions
        #region DLL imports
        /// <summary>
        /// The engine imports use the default calling convention and marshalling; only
        /// ofxWpf_Event_dragEvent names Cdecl and ANSI strings explicitly. The pointer returned
        /// here is read by Render each frame as the source of the pixel copy.
        /// </summary>
        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_GetData")]
        private static extern IntPtr ofxWpf_GetData();

        /// <summary>
        /// Byte count that Render copies from the ofxWpf_GetData pointer into the back buffer of
        /// wb. That buffer was sized at construction as width × height in Rgb24, 3 bytes per pixel,
        /// so an 800 × 600 engine gives 1,440,000 bytes; the count must not exceed that buffer.
        /// </summary>
        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_GetSize")]
        private static extern int ofxWpf_GetSize();

        /// <summary>
        /// Read by CalculateFrameRateOF; the figure comes from the engine, not from WPF rendering.
        /// </summary>
        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_GetFrameRate")]
        private static extern int ofxWpf_GetFrameRate();

        /// <summary>
        /// Width and height are read once to size wb and again on every mouse conversion, so the
        /// scaling uses the engine's current values while the bitmap keeps its construction size.
        /// </summary>
        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_GetWidth")]
        private static extern int ofxWpf_GetWidth();

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_GetHeight")]
        private static extern int ofxWpf_GetHeight();

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_LockSth")]
        private static extern void ofxWpf_LockSth();

        /// <summary>
        /// Called once in the constructor, after the XAML is loaded and before any other engine
        /// call.
        /// </summary>
        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_LaunchOFThread")]
        private static extern void ofxWpf_LaunchOFThread();

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_UnlockSth")]
        private static extern void ofxWpf_UnlockSth();


        /// <summary>
        /// Copies count bytes from src to dest; Render uses it to move a whole frame into the
        /// bitmap's back buffer in one call.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CopyMemory", SetLastError = false)]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);


        [DllImport("openframeworks.dll", EntryPoint = "IsReady")]
        private static extern bool IsReady();

        /// <summary>
        /// Receives the value returned by convertkeysToASCII, not the raw WPF key value;
        /// keyReleased gets the same mapping, so press and release codes match.
        /// </summary>
        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_keyPressed")]
        private static extern void ofxWpf_Event_keyPressed(int key);

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_keyReleased")]
        private static extern void ofxWpf_Event_keyReleased(int key);

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_mouseMoved")]
        private static extern void ofxWpf_Event_mouseMoved(int x, int y);

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_IsReady")]
        private static extern bool ofxWpf_IsReady();

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_mouseDragged")]
        private static extern void ofxWpf_Event_mouseDragged(int x, int y, int button);

        /// <summary>
        /// The handlers pass 1 for the left button and 3 for the right one, using the same number
        /// for a press and its release.
        /// </summary>
        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_mousePressed")]
        private static extern void ofxWpf_Event_mousePressed(int x, int y, int button);

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_mouseReleased")]
        private static extern void ofxWpf_Event_mouseReleased(int x, int y, int button);

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_mouseEntered")]
        private static extern void ofxWpf_Event_mouseEntered(int x, int y);

        [DllImport("openframeworks.dll", EntryPoint = "ofxWpf_Event_mouseExited")]
        private static extern void ofxWpf_Event_mouseExited(int x, int y);

        /// <summary>
        /// The file path is marshalled as a null-terminated ANSI string, and the call uses the
        /// Cdecl convention, unlike the other engine imports.
        /// </summary>
        [DllImport("openframeworks.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "ofxWpf_Event_dragEvent", CharSet = CharSet.Ansi)]
        private static extern void ofxWpf_Event_dragEvent(int x, int y, string inputfile);
        #endregion

        /// <summary>
        /// lastTick, frameRate and lastFrameRate hold the state of CalculateFrameRateWpf: the start
        /// of the current one-second window, the calls counted in it, and the count from the last
        /// finished window.
        /// </summary>
        int lastTick;

        int lastFrameRate;

        int frameRate;

        /// <summary>
        /// A single bitmap is reused for every frame. It is both the copy target and, in display
        /// mode, the Image source, so frames change it in place instead of allocating new images.
        /// </summary>
        WriteableBitmap wb;

        /// <summary>
        /// memorySource and memoryTarget are rewritten at the start of each Render call and only
        /// serve as scratch pointers for that frame's copy.
        /// </summary>
        IntPtr memorySource;

        IntPtr memoryTarget;
        #endregion

        // Contains the supported file types
        private string _sAcceptedFileTypes = ".mp4";
        // Constructor
        /// <summary>
        /// default constructor
        /// </summary>
        public OpenFrameworksRenderImage()
        {


            try
            {
                // Must run first so that TargetImage exists before its handlers are attached
                // below.
                this.InitializeComponent();
                InitProperties();

                // The engine thread is started before its width and height are read for the
                // bitmap. wb is created in Rgb24 at 96 DPI and keeps that pixel size for the
                // control's lifetime.
                ofxWpf_LaunchOFThread();

                // Create contexts
                wb = new WriteableBitmap(ofxWpf_GetWidth(), ofxWpf_GetHeight(), 96.0, 96.0, PixelFormats.Rgb24, new BitmapPalette(new List<Color> { Color.FromRgb(255, 255, 255) }));


                // Initial value
                m_bFullscreen = false;

                // Process render
                CompositionTarget.Rendering += Render;

                // Process listener event for fullscreen and escape key = close window
                Application.Current.MainWindow.KeyDown += Window_KeyDown;

                // Process listener event for key releases
                Application.Current.MainWindow.KeyUp += Window_KeyUp;

                // Process listener event for interacing with OpenFrameworks
                TargetImage.MouseLeftButtonDown += OnEvent_MouseLeftButtonDown;
                // Mouse handlers sit on TargetImage, so e.GetPosition(TargetImage) gives
                // coordinates in the image's own space. The key handlers are attached to
                // Application.Current.MainWindow, which must therefore exist when the control is
                // built.
                TargetImage.MouseLeftButtonUp += OnEvent_MouseLeftButtonUp;
                TargetImage.MouseRightButtonDown += OnEvent_MouseRightButtonDown;
                TargetImage.MouseRightButtonUp += OnEvent_MouseRightButtonUp;
                TargetImage.MouseEnter += OnEvent_MouseEnter;
                TargetImage.MouseLeave += OnEvent_MouseLeave;
                TargetImage.MouseMove += OnEvent_MouseMove;
                // A drop passes through DragOver, which rejects anything but .mp4 files, and then
                // through Drop, which forwards only the first file name.
                TargetImage.DragOver += OnEvent_DragOver;
                TargetImage.Drop += OnEvent_Drop;
                fileCounter = 0;
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

        }


        /// <summary>
        /// Toggles between full and smaller window
        /// </summary>
        public void ToggleFullscreen()
        {
            // Fullscreen or not
            if (!m_bFullscreen)
            {
                // The style is changed before the state in both directions. The flag flip below
                // assumes the window starts bordered and normal, which matches m_bFullscreen being
                // false after construction.
                Application.Current.MainWindow.WindowStyle = WindowStyle.None;
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
            else
            {
                Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }

            // Set flag
            m_bFullscreen = !m_bFullscreen;
        }


        /// <summary>
        /// Calculates the current framerate of the WPF main thread. Not OF Thread.
        /// </summary>
        /// <returns>Frame rate in FPS</returns>
        public int CalculateFrameRateWpf()
        {
            // Counts calls, and once at least 1000 ms have passed since lastTick, publishes the
            // count and starts a new window. Example: after 60 calls within a second, the next
            // call sees 1000 ms elapsed, stores 60, resets to 0, counts itself as 1 and returns
            // 60. The very first call always rolls over because lastTick starts at 0, so it
            // returns 0. Unchecked int subtraction keeps the elapsed time correct when TickCount
            // wraps.
            if (Environment.TickCount - lastTick >= 1000)
            {
                lastFrameRate = frameRate;
                frameRate = 0;
                lastTick = Environment.TickCount;
            }

            // Each call adds one, so the result means frames per second only if the method is
            // called once per rendered frame.
            frameRate++;
            return lastFrameRate;
        }

        /// <summary>
        /// Return the OF Frame rate in FPS
        /// </summary>
        /// <returns></returns>
        public int CalculateFrameRateOF()
        {
            try
            {
                // Returns the engine's own figure; if the library cannot be loaded, the dialog is
                // shown and 0 is returned.
                return ofxWpf_GetFrameRate();
            }
            catch (DllNotFoundException e)
            {
                MessageBox.Show("An exception has been thrown.\n" + "Source: " + e.Source + "\nMessage: " + e.Message + "\nDetails: " + e.InnerException + "\nIn Method: " + e.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return 0;

        }


        // Create thumbnail
        /// <summary>
        /// Creates a thumbnail from the provided BitmapSource
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="bmsTarget"></param>
        private void CreateThumbnail(string filename, BitmapSource bmsTarget)
        {
            // Filename must not be empty
            if (filename != String.Empty)
            {
                // File stream
                using (FileStream fsTarget = new FileStream(filename, FileMode.Create))
                {
                    // Encoder - Save as PNG
                    PngBitmapEncoder pbeEncoder = new PngBitmapEncoder();

                    // Add the source
                    pbeEncoder.Frames.Add(BitmapFrame.Create(bmsTarget));

                    // Save the image
                    pbeEncoder.Save(fsTarget);
                }
            }
        }


        /// <summary>
        /// Rendering process of the WritableBitmap
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void Render(object obj, EventArgs e)
        {



            // Runs on the UI thread once per WPF frame through CompositionTarget.Rendering. The
            // outer catch discards any other exception, so TargetImage then keeps whatever it
            // showed before.
            try
            {
                // Locking gives write access to BackBuffer and must come before the copy and
                // AddDirtyRect; each branch below ends with its own Unlock.
                wb.Lock();


                try
                {
                    // Pointer to the engine's current frame bytes. IntPtr.Zero, whether returned
                    // by the engine or set after a load failure, skips the copy and the display
                    // update for this frame.
                    memorySource = ofxWpf_GetData();
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    memorySource = IntPtr.Zero;
                }
                memoryTarget = wb.BackBuffer;

                if (memorySource != IntPtr.Zero)
                {

                    // If ofxWpf_GetSize cannot be loaded, size stays 0 and CopyMemory copies
                    // nothing.
                    uint size = 0;
                    try
                    {
                        size = (uint)ofxWpf_GetSize();
                    }
                    catch (DllNotFoundException ex)
                    {
                        MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }


                    // Writes size bytes straight into the back buffer. The engine's bytes must be
                    // laid out as Rgb24 rows of wb for the image to look right.
                    CopyMemory(memoryTarget, memorySource, size);
                }


                // With a source pointer, the whole bitmap is marked dirty and unlocked before use.
                // Without one it is only unlocked, so TargetImage keeps its last frame.
                if (wb.BackBuffer != IntPtr.Zero)
                {
                    if (memorySource != IntPtr.Zero)
                    {
                        // The dirty rectangle covers every pixel because the copy replaces the
                        // whole buffer. It is added while the bitmap is still locked.
                        wb.AddDirtyRect(new Int32Rect(0, 0,
                             wb.PixelWidth, wb.PixelHeight));


                        // Unlocking before encoding or display lets the PNG encoder and the Image
                        // see the finished frame.
                        wb.Unlock();
                        if (GetRenderIntoImage(this))
                        {
                            // In this mode each frame becomes a new file in the process's current
                            // directory, e.g. output0.png, output1.png, and TargetImage is not
                            // updated. FileMode.Create overwrites an existing file with the same
                            // name.
                            this.CreateThumbnail("output" + fileCounter.ToString() + ".png", wb);
                            ++fileCounter;
                        }
                        else
                        {
                            // Reassigning the same wb every frame is harmless; the Image shows the
                            // new pixels because the dirty rectangle was added before Unlock.
                            TargetImage.Source = wb;

                        }

                    }
                    else
                    {
                        wb.Unlock();

                    }

                }
                else
                {
                    wb.Unlock();
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Converts a X-Position of the RenderTarget into the internal OF Scale.
        /// Lets say target image has 640 pixels and OF Internal
        /// size is 800 pixels. For calculating OF x-Position you have to substract 800 into 640, and multiply the value with the mouse position of the target, so say
        /// the cursor is at 200. The result would be 800/640 = is 1.25. the mouse position is 250.
        /// </summary>
        /// <param name="x">X Position</param>
        /// <returns>OF dimension</returns>
        private int ConvertToOFDimX(double x)
        {

            try
            {
                // ofxWpf_GetWidth returns an int but ActualWidth is a double, so the ratio is
                // computed in floating point and only the product is truncated. Example: engine
                // width 800, image width 640 and x = 200 give 800 / 640 = 1.25, times 200 = 250.
                return (int)(ofxWpf_GetWidth() / TargetImage.ActualWidth * x);
            }
            catch (DllNotFoundException e)
            {
                MessageBox.Show("An exception has been thrown.\n" + "Source: " + e.Source + "\nMessage: " + e.Message + "\nDetails: " + e.InnerException + "\nIn Method: " + e.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Reached only after a DllNotFoundException, in which case the event is sent to the
            // engine with 0 as the coordinate.
            return 0;
        }

        /// <summary>
        /// Converts a Y-Position of the RenderTarget into the internal OF Scale,
        /// the same way as for the X-Position.
        /// </summary>
        /// <param name="y">Y Position</param>
        /// <returns>OF dimension</returns>
        private int ConvertToOFDimY(double y)
        {
            try
            {
                // The same scaling on the vertical axis, e.g. engine height 600, image height 480
                // and y = 100 give 1.25 × 100 = 125.
                return (int)(ofxWpf_GetHeight() / TargetImage.ActualHeight * y);
            }
            catch (DllNotFoundException e)
            {
                MessageBox.Show("An exception has been thrown.\n" + "Source: " + e.Source + "\nMessage: " + e.Message + "\nDetails: " + e.InnerException + "\nIn Method: " + e.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return 0;
        }




        /// <summary>
        /// OpenFramworks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region OpenFrameworks IO, interaction events
        private void OnEvent_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Every mouse handler follows this pattern. It scales the position, then calls the
                // engine in an inner try that reports a missing library. An outer catch shows a
                // shorter dialog for any other error.
                int x = ConvertToOFDimX(e.GetPosition(TargetImage).X);
                int y = ConvertToOFDimY(e.GetPosition(TargetImage).Y);


                try
                {
                    ofxWpf_Event_mouseMoved(x, y);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void OnEvent_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                int x = ConvertToOFDimX(e.GetPosition(TargetImage).X);
                int y = ConvertToOFDimY(e.GetPosition(TargetImage).Y);


                try
                {
                    ofxWpf_Event_mouseEntered(x, y);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void OnEvent_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                int x = ConvertToOFDimX(e.GetPosition(TargetImage).X);
                int y = ConvertToOFDimY(e.GetPosition(TargetImage).Y);

                try
                {
                    ofxWpf_Event_mouseExited(x, y);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void OnEvent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int x = ConvertToOFDimX(e.GetPosition(TargetImage).X);
                int y = ConvertToOFDimY(e.GetPosition(TargetImage).Y);

                try
                {
                    // The left button is sent as 1, and the left release handler sends the same
                    // number.
                    ofxWpf_Event_mousePressed(x, y, 1);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void OnEvent_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int x = ConvertToOFDimX(e.GetPosition(TargetImage).X);
                int y = ConvertToOFDimY(e.GetPosition(TargetImage).Y);

                try
                {
                    ofxWpf_Event_mouseReleased(x, y, 1);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void OnEvent_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int x = ConvertToOFDimX(e.GetPosition(TargetImage).X);
                int y = ConvertToOFDimY(e.GetPosition(TargetImage).Y);

                try
                {
                    // The right button is sent as 3, matching the right release handler; this
                    // control forwards no other buttons.
                    ofxWpf_Event_mousePressed(x, y, 3);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void OnEvent_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {

                int x = ConvertToOFDimX(e.GetPosition(TargetImage).X);
                int y = ConvertToOFDimY(e.GetPosition(TargetImage).Y);

                try
                {
                    ofxWpf_Event_mouseReleased(x, y, 3);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }
            catch (Exception ex)
            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {

                // The handler is attached to the main window, so it sees keys wherever focus is
                // inside that window. Escape and F11 are handled here and are not forwarded to the
                // engine as presses.
                if (e.Key == Key.Escape)
                {   // Close window if escape button got pressed
                    Application.Current.MainWindow.Close();
                }
                else if (e.Key == Key.F11)
                {   // Toggle fullscreen
                    ToggleFullscreen();
                }
                else
                {
                    try
                    {
                        ofxWpf_Event_keyPressed(convertkeysToASCII((int)e.Key));

                    }
                    catch (DllNotFoundException ex)
                    {
                        MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }

        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                try
                {

                    // Every release is forwarded, including the releases of Escape and F11, whose
                    // presses are not forwarded.
                    ofxWpf_Event_keyReleased(convertkeysToASCII((int)e.Key));
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }





        }


        private void OnEvent_DragOver(object sender, DragEventArgs e)
        {

            try
            {
                // Effects is set to None only for rejected drags; accepted ones keep the effects
                // WPF proposed. One file with an extension other than .mp4, compared ignoring
                // case, rejects the whole drop: clip.MP4 passes, while clip.mov or a name with no
                // extension fails. A drag with no file list is rejected, but an empty list passes.
                bool bFileOK = true;

                if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
                {
                    // Get data as array of file names
                    string[] asFileName = e.Data.GetData(DataFormats.FileDrop, true) as string[];

                    // Iterate through each file name
                    foreach (string sFileName in asFileName)
                    {
                        // Compare as uppercases
                        if (Path.GetExtension(sFileName).ToUpperInvariant() != _sAcceptedFileTypes.ToUpperInvariant())
                        {
                            // Unsupported file
                            bFileOK = false;
                            // Exit loop
                            break;
                        }
                    }
                }
                else
                {
                    // Unsupported files
                    bFileOK = false;
                }

                // Are any files unsupported?
                if (!bFileOK)
                {
                    // Unsupported
                    e.Effects = DragDropEffects.None;
                    // Mark event handled
                    e.Handled = true;
                }

            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }


        }

        private void OnEvent_Drop(object sender, DragEventArgs e)
        {
            try
            {

                // Only the first dropped file is forwarded. If the data holds no file list, the
                // cast gives null and the index throws, and the outer catch reports that.
                string[] asFileName = e.Data.GetData(DataFormats.FileDrop, true) as string[];

                try
                {
                    // The drop position is passed in whole units of TargetImage's own space,
                    // without the ConvertToOFDimX and ConvertToOFDimY scaling applied to mouse
                    // events.
                    ofxWpf_Event_dragEvent((int)e.GetPosition(TargetImage).X, (int)e.GetPosition(TargetImage).Y, asFileName[0]);
                }
                catch (DllNotFoundException ex)
                {
                    MessageBox.Show("An exception has been thrown.\n" + "Source: " + ex.Source + "\nMessage: " + ex.Message + "\nDetails: " + ex.InnerException + "\nIn Method: " + ex.TargetSite, "Important!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)

            {

                MessageBox.Show("An exception occured: \n\nMessage:\n" + ex.Message + "\n\nIn method:\n" + ex.Source + "\n\nInner exception:\n" + ex.InnerException);
            }


        }

        #endregion

        /// <summary>
        /// Shifts two ranges of key values and returns every other value unchanged. Values 44 to 69
        /// become 65 to 90 (50 gives 71), and values 74 to 83 become 48 to 57 (80 gives 54). A
        /// value such as 10 is returned as is.
        /// </summary>
        private int convertkeysToASCII(int key)
        {
            if (key >= 44 && key <= 69)
                return key + 21;
            else if (key >= 74 && key <= 83)
                return key - 26;

            return key;
        }
    }
}
