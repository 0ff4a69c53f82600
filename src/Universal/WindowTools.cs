/*
 * Helpers for WPF windows: design-mode checks, element placement, and saving and restoring a
 * window's bounds across sessions. SaveLocation writes the native window rectangle as four
 * comma-separated device-pixel integers, and RestoreLocation parses that same string, clamps it to
 * the primary screen measured in device pixels, and applies it through SetWindowPos.
 * RestoreLocationWithinScreen then corrects the result again in WPF units against the work area.
 * The size and position corrections consider the primary screen only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Interop;

using Window = System.Windows.Window;

namespace Universal;

public static class WindowTools
{
    /// <summary>
    /// Checked on a new DependencyObject, so no real element is needed.
    /// </summary>
    public static bool IsDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());

    public static void NoDesignDebugAction(Action action)
    {
        if (!IsDesignMode)
            action?.Invoke();
    }



    public static Rect GetAbsoltutePlacement(this FrameworkElement element, bool relativeToScreen = true)
    {
        var absolutePos = element.PointToScreen(new Point(0, 0));
        if (relativeToScreen)
        {
            return new Rect(absolutePos.X, absolutePos.Y, element.ActualWidth, element.ActualHeight);
        }

        // Otherwise the result is relative to the main window's top-left; both points come from
        // PointToScreen, so they are in device pixels while the size stays in WPF units.
        var posMW = Application.Current.MainWindow.PointToScreen(new Point(0, 0));
        absolutePos = new Point(absolutePos.X - posMW.X, absolutePos.Y - posMW.Y);
        return new Rect(absolutePos.X, absolutePos.Y, element.ActualWidth, element.ActualHeight);
    }

    public static void RestoreLocation(this Window win, string location)
    {
        if (!string.IsNullOrEmpty(location))
        {
            try
            {
                var screen = GetNativePrimaryScreenSize(win);
                // Expects left,top,right,bottom as written by SaveLocation; a malformed string
                // throws and the empty catch leaves the window unchanged. Example on a 1920x1080
                // screen: 1500,50,2300,650 gives width 800 and height 600, and since the right
                // edge 2300 passes 1920 the left becomes 1500 - 380 = 1120.
                var savedPosition = location.Split(',').Select(k => int.Parse(k)).ToArray();
                var width = savedPosition[2] - savedPosition[0];
                var height = savedPosition[3] - savedPosition[1];
                // A left or top edge on the negative side snaps to 0; one at or past the screen's
                // far edge is pulled back to 100 pixels inside.
                var x_pos = savedPosition[0] < 0 ? 0 : savedPosition[0] >= screen.Width ? (int)screen.Width - 100 : savedPosition[0];
                var y_pos = savedPosition[1] < 0 ? 0 : savedPosition[1] >= screen.Height ? (int)screen.Height - 100 : savedPosition[1];

                //окно вылезает за правый или нижний край
                if (savedPosition[2] > screen.Width)
                {
                    x_pos -= savedPosition[2] - (int)screen.Width;
                }

                if (savedPosition[3] > screen.Height)
                {
                    y_pos -= savedPosition[3] - (int)screen.Height;
                }

                var helper = new WindowInteropHelper(win);
                // SetWindowPos takes device pixels, which is why the screen size comes from
                // GetNativePrimaryScreenSize rather than from WPF units.
                Import32.SetWindowPos(helper.Handle, Import32.SpecialWindowHandles.HWND_TOP,
                     x_pos, y_pos, width, height,
                     Import32.SetWindowPosFlags.SWP_SHOWWINDOW);
            }
            catch { }
        }
    }

    public static void RestoreLocationWithinScreen(this Window win, string location)
        => NoDesignDebugAction(() =>
        {
            win.RestoreLocation(location);
            win.CorrectLocationToWithinScreen(true);
        });

    /// <summary>
    /// SystemParameters reports the primary screen in WPF units; the device transform scales them
    /// to pixels, so 1536 wide at a factor of 1.25 gives 1920. The window needs a presentation
    /// source, meaning a created handle.
    /// </summary>
    public static Size GetNativePrimaryScreenSize(this Window window)
    {
        var visual = PresentationSource.FromVisual(window);
        var matrix = visual.CompositionTarget.TransformToDevice;
        var coefX = matrix.M11;
        var coefY = matrix.M22;

        var height = SystemParameters.PrimaryScreenHeight * coefY;
        var width = SystemParameters.PrimaryScreenWidth * coefX;

        return new Size(width, height);
    }

    public static string SaveLocation(this Window win)
    {
        var helper = new WindowInteropHelper(win);
        Import32.GetWindowRect(helper.Handle, out var screen);
        return $"{screen.Left},{screen.Top},{screen.Right},{screen.Bottom}";
    }

    /// <summary>
    /// Works in WPF units and, when isCountTaskBar is set, uses the work area, which excludes the
    /// taskbar. Example with a work area right edge of 1536: Left 1000 and Width 800 overhang by
    /// 264, so Left becomes 736; a window wider than the area is pinned to the area's left.
    /// </summary>
    public static void CorrectLocationToWithinScreen(this System.Windows.Window win, bool isCountTaskBar = true)
    {
        var left = win.Left;
        var overhang = left + win.Width - (isCountTaskBar ? SystemParameters.WorkArea.Right : SystemParameters.PrimaryScreenWidth);
        if (overhang > 0)
        {
            win.Left = Math.Max(isCountTaskBar ? SystemParameters.WorkArea.Left : 0, left - overhang);
        }
        else if (left < (isCountTaskBar ? SystemParameters.WorkArea.Left : 0))
        {
            win.Left = isCountTaskBar ? SystemParameters.WorkArea.Left : 0;
        }

        var top = win.Top;
        overhang = top + win.Height - (isCountTaskBar ? SystemParameters.WorkArea.Bottom : SystemParameters.PrimaryScreenHeight);
        if (overhang > 0)
        {
            win.Top = Math.Max(isCountTaskBar ? SystemParameters.WorkArea.Top : 0, top - overhang);
        }
        else if (top < (isCountTaskBar ? SystemParameters.WorkArea.Top : 0))
        {
            win.Top = isCountTaskBar ? SystemParameters.WorkArea.Top : 0;
        }
    }

    /// <summary>
    /// A scaleChange of 1.25 grows an 800-wide window to 1000. If its right edge would pass the
    /// primary screen, it moves left by the growth, or keeps its size when that would pass 0.
    /// </summary>
    public static void CorrectSizeWhenScale(this System.Windows.Window win, double scaleChange)
    {
        var width = win.Width * scaleChange;
        var height = win.Height * scaleChange;

        //расширение
        if (win.Left + width < SystemParameters.PrimaryScreenWidth)
        {
            win.Width = width;
        }
        // сдвиг влево от правой границы
        else if (win.Left - (width - win.Width) >= 0)
        {
            win.Left -= width - win.Width;
            win.Width = width;
        }

        //расширение
        if (win.Top + height < SystemParameters.PrimaryScreenHeight)
        {
            win.Height = height;
        }
        else if (win.Top - (height - win.Height) >= 0)
        {
            win.Top -= height - win.Height;
            win.Height = height;
        }
    }

    public static IEnumerable<string> GetResourcesUnder(string folder)
    {
        // WPF stores compiled resource keys in lower case, so the folder is lowered and given a
        // trailing slash to match only entries beneath it.
        folder = folder.ToLower() + "/";
        // Resources come from the assembly of the method calling this one, not from this class's
        // assembly; without a g.resources stream the result is empty.
        Assembly asm = Assembly.GetCallingAssembly();
        string resName = asm.GetName().Name + ".g.resources";
        using (var stream = asm.GetManifestResourceStream(resName))
        {
            if (stream != null)
            {
                using (var reader = new ResourceReader(stream))
                    return reader.Cast<DictionaryEntry>()
                                 .Select(x => (string)x.Key)
                                 .Where(theme => theme.StartsWith(folder)).ToArray();
            }
        }

        return new string[0];
    }
}
