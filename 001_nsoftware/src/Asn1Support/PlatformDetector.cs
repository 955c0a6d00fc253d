/*
 * Decides the operating system once, in the static constructor, and stores it for the Is queries.
 * RuntimeInformation is checked for Windows and OSX first; on any other system the OperatingSystem
 * checks run in the order Android, macOS or Mac Catalyst, iOS, Linux, and the first match wins.
 */
using System;
using System.Runtime.InteropServices;

namespace Asn1Support {
    public static class PlatformDetector {
        public enum PlatformKind {
            Windows,
            macOS,
            iOS,
            Android,
            Linux,
            NotSureLinuxOrAndroid
        }

        /// <summary>
        /// Keeps its default value, Windows as the first enum member, when none of the checks
        /// match.
        /// </summary>
        static PlatformKind currentPlatform;
        /// <summary>
        /// Set only on the path that is neither Windows nor OSX, so it stays false everywhere else.
        /// </summary>
        static bool isMacCatalyst;

        static PlatformDetector() {
            if (RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) {
                currentPlatform = PlatformKind.Windows;
            }
            else if (RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)) {
                currentPlatform = PlatformKind.macOS;
            }
            else {
                //macOS Catalyst requires a different check to determine that it is on a mac
                isMacCatalyst = OperatingSystem.IsMacCatalyst();
                // Because Android is tested before Linux, an Android system is reported as Android
                // and never as Linux.
                if (OperatingSystem.IsAndroid()) {
                    currentPlatform = PlatformKind.Android;
                }
                else if (OperatingSystem.IsMacOS() || isMacCatalyst) {
                    currentPlatform = PlatformKind.macOS;
                }
                else if (OperatingSystem.IsIOS()) {
                    currentPlatform = PlatformKind.iOS;
                }
                else if (OperatingSystem.IsLinux()) {
                    currentPlatform = PlatformKind.Linux;
                }
            }
        }

        public static bool IsNotSureLinuxOrAndroid() {
            return currentPlatform == PlatformKind.NotSureLinuxOrAndroid;
        }

        public static bool IsWindows() {
            return currentPlatform == PlatformKind.Windows;
        }

        public static bool IsMacOS() {
            return currentPlatform == PlatformKind.macOS;
        }

        public static bool IsMacCatalystPlatform() {
            return isMacCatalyst;
        }

        public static bool IsIOS() {
            return currentPlatform == PlatformKind.iOS;
        }

        public static bool IsAndroid() {
            return currentPlatform == PlatformKind.Android;
        }

        public static bool IsLinux() {
            return currentPlatform == PlatformKind.Linux;
        }
    }
}
