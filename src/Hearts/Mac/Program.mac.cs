/*
 * Entry point for the macOS build. It initialises AppKit, creates and runs the main HeartsForm,
 * disposes it, shuts down DisplayProfile, and returns that profile's exit code if one was set,
 * else 0.
 */
using System;
using System.Reflection;
using AppKit;
using Utilities;
using App.Menus;
using App.Widgets;

namespace Hearts.Mac {
    [Obfuscation]
    static class Program {
        static int Main(string[] args) {
            HeartsForm program = null;
            try {
                NSApplication.Init();

                bool publishTest = false;
                // Publish-test mode is enabled only when the single argument is exactly
                // "Publish_Test".
                if (args != null && args.Length == 1 && args[0] != null && args[0].Equals("Publish_Test")) {
                    publishTest = true;
                }

                program = new HeartsForm(args, true, null, null, "TelriLia Hearts", true, null, null, publishTest);
                program.Run();
                try {
                    program.Dispose();
                } catch (Exception e18) {
                    Console.WriteLine("Exception during dispose: " + e18);
                }
                // Cleared so the catch block does not dispose the form a second time if a later
                // step throws.
                program = null;

                DisplayProfile.Shutdown();

                if (DisplayProfile.ExitCode != null) {
                    return (int)DisplayProfile.ExitCode;
                }
            } catch (Exception e) {
                // Any exception disposes the form if it exists, shows a critical popup with the
                // formatted exception, and then falls through to return 0.
                if (program != null) {
                    try {
                        program.Dispose();
                    } catch (Exception e18) {
                        Console.WriteLine("Exception (2) during dispose: " + e18);
                    }
                }
                MacSystemServices.ShowPopupNow(
                    MacSystemServices.AlertLevel.Critical,
                    "TelriLia Hearts - ERROR",
                    Log2.FormatException(e, true)
                );
            }
            return 0;
        }
    }
}
