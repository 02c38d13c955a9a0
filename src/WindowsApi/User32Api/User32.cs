/*
 * Wraps user32 display and window functions behind public static methods.
 * SafeChangeDisplaySettings reads the current display mode into a DEVMODE1, overwrites only the
 * fields the caller asked to change, tests the result, then applies it and stores it in the
 * registry, mapping the return code onto an IOperationResult. The other Safe methods forward
 * straight to their imports; only SafeGetActiveWindows catches exceptions, and it returns
 * IntPtr.Zero when it does. DEVMODE1 must keep its field order, because the native calls read and
 * write it by position.
 */
using System;
using System.Runtime.InteropServices;
using Installer.Core.Models.Enums;
using Installer.Core.Models.Exceptions;
using Installer.Core.Models.Results;
using Installer.Core.Resources.Languages;
using Installer.Core.Utilities;
using Installer.Core.Utilities.Logging;

namespace Installer.Core.WindowsApi.User32Api
{
    public static class User32
    {
        /// <summary>
        /// ENUM_CURRENT_SETTINGS asks EnumDisplaySettings for the mode now in use, not an indexed
        /// entry from the list of modes.
        /// </summary>
        public const int EnumCurrentSettings = -1;

        /// <summary>
        /// CdsTest only asks whether the mode could be set; CdsUpdateregistry applies it and also
        /// stores it in the registry. The DispChange values are the return codes of
        /// ChangeDisplaySettings.
        /// </summary>
        public const int CdsUpdateregistry = 0x00000001;
        public const int CdsTest = 0x00000002;
        public const int DispChangeSuccessful = 0;
        public const int DispChangeRestart = 1;
        public const int DispChangeFailed = -1;

        public const int SwShow = 5;
        public const int SwHide = 0;

        public const uint WmLbuttondown = 0x201;
        public const uint WmLbuttonup = 0x202;

        /// <summary>
        /// EnumDisplaySettings returns a nonzero BOOL on success, which is why callers compare its
        /// result with 0.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "EnumDisplaySettings")]
        private static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE1 devMode);

        [DllImport("user32.dll", EntryPoint = "ChangeDisplaySettings")]
        private static extern int ChangeDisplaySettings(ref DEVMODE1 devMode, int flags);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error read the failure code right after the
        /// call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll", EntryPoint = "FindWindowA", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindWindowA(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "FindWindowExA", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindWindowExA(IntPtr parentHandle, IntPtr childAfter, string className, string windowTitle);

        [DllImport("user32.dll", EntryPoint = "PostMessageA", SetLastError = true)]
        private static extern bool PostMessageA(IntPtr hWnd, uint msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "GetActiveWindow")]
        private static extern IntPtr GetActiveWindow();

        /// <summary>
        /// A zero argument keeps the current value: for example, (1920, 1080, 0, 0) changes only
        /// the resolution and keeps the colour depth and refresh rate. Throws User32Exception only
        /// when the test call returns DispChangeFailed; other failures return FailureButContinue.
        /// </summary>
        public static IOperationResult SafeChangeDisplaySettings(int width, int height, short bitsPerPx, int frameRate)
        {
            // The two strings get 32 characters to match their SizeConst, and dmSize is set to the
            // marshaled size so that EnumDisplaySettings knows which structure layout it has been
            // given.
            var dm = new DEVMODE1()
            {
                dmDeviceName = new string(new char[32]),
                dmFormName = new string(new char[32])
            };
            dm.dmSize = (short)Marshal.SizeOf(dm);

            // If the current mode cannot be read, no change is attempted and control falls through
            // to the failure result.
            if (EnumDisplaySettings(null, EnumCurrentSettings, ref dm) != 0)
            {
                if (width != 0)
                {
                    dm.dmPelsWidth = width;
                }

                if (height != 0)
                {
                    dm.dmPelsHeight = height;
                }

                if (bitsPerPx != 0)
                {
                    dm.dmBitsPerPel = bitsPerPx;
                }

                if (frameRate != 0)
                {
                    dm.dmDisplayFrequency = frameRate;
                }

                // Only DispChangeFailed stops the method here; any other test result, including
                // other negative codes, still goes on to the applying call.
                var iRet = ChangeDisplaySettings(ref dm, CdsTest);
                if (iRet == DispChangeFailed)
                {
                    throw new User32Exception(Lang.User32Exception_UnableToProcessRequestMsg);
                }

                // DispChangeSuccessful maps to the shared driver success result, and
                // DispChangeRestart maps to success with FinalReboot and an empty message; every
                // other code leaves the switch and reaches the failure return.
                switch (ChangeDisplaySettings(ref dm, CdsUpdateregistry))
                {
                    case DispChangeSuccessful: return ResultHelpers.DriverSuccessfulResult;
                    case DispChangeRestart: return ResultHelpers.GetGeneralResult(OperationResult.Success, RebootType.FinalReboot, "");
                    default: break;
                }
            }
            
            return ResultHelpers.GetGeneralResult(OperationResult.FailureButContinue, RebootType.NoReboot,
                @"Something went wrong while changing display resolution.");
        }
        
        public static bool SafeEnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE1 devMode)
        {
            // Any positive return counts as success; zero means the requested mode index does not
            // exist or the call failed.
            return EnumDisplaySettings(deviceName, modeNum, ref devMode) > 0;
        }

        public static bool SafeShowWindow(IntPtr handle, int nCmdShow)
        {
            return ShowWindow(handle, nCmdShow);
        }

        public static IntPtr SafeGetForegroundWindow()
        {
            return GetForegroundWindow();
        }

        public static uint SafeGetWindowThreadProcessId(IntPtr handle, out int lpdwProcessId)
        {
            return GetWindowThreadProcessId(handle, out lpdwProcessId);
        }

        public static IntPtr SafeGetActiveWindows()
        {
            // The only wrapper with a catch: on an exception it logs and returns IntPtr.Zero, the
            // same value GetActiveWindow gives when there is no active window.
            try
            {
                return GetActiveWindow();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, @"Something went wrong while getting handle of active window");
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Fields are marshaled in declaration order, so reordering or retyping one shifts every
        /// later offset and the native calls would write into the wrong members.
        /// </summary>
        public struct DEVMODE1
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;

            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public short dmOrientation;
            public short dmPaperSize;
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;

            public short dmLogPixels;
            /// <summary>
            /// Declared as short to match the bitsPerPx parameter of SafeChangeDisplaySettings,
            /// which is copied into it unchanged.
            /// </summary>
            public short dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

    }
}
