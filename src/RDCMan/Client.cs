/*
 * Wraps the Remote Desktop ActiveX control as the client window for one server, and converts the
 * audio and keyboard-hook enums to and from the texts shown to the user. Each text-to-mode lookup
 * walks the enum values from 0 up to the _End sentinel and reuses the matching mode-to-text
 * switch, so the two directions stay in step. Focus changes on the control light up or dim the
 * server's label. The connecting and disconnected captions and smart sizing follow the server's
 * thumbnail state.
 */
#region Imported Types

using System;
using System.ComponentModel;
using System.Windows.Forms;
using AxMSTSCLib;

#endregion

namespace RDCMan
{

public class Client : AxMSTSCLib.AxMsRdpClient {
    /// <summary>
    /// Each value is a distinct bit, so several can be combined with bitwise OR; PerfDisableNothing
    /// is the empty combination.
    /// </summary>
    public const int PerfDisableNothing = 0x0;
    public const int PerfDisableWallpaper = 0x1;
    public const int PerfDisableFullWindowDrag = 0x2;
    public const int PerfDisableMenuAnimations = 0x4;
    public const int PerfDisableTheming = 0x8;
    public const int PerfDisableCursorShadow = 0x20;
    public const int PerfDisableCursorBlinking = 0x40;

    public enum AudioRedirectionMode {
        Client,
        Remote,
        NoSound,
        /// <summary>
        /// _End is a sentinel, not a mode: its integer value equals the number of real modes and
        /// bounds the loop in the text lookup.
        /// </summary>
        _End
    }

    public enum KeyboardHookMode {
        Client,
        Remote,
        FullScreenClient,
        _End
    }

    private Server server;

    public static string GetAudioRedirectionText(AudioRedirectionMode mode) {
        switch (mode) {
            case AudioRedirectionMode.Client:
                return "Bring to this computer";
            case AudioRedirectionMode.Remote:
                return "Leave at remote computer";
            case AudioRedirectionMode.NoSound:
                return "Do not play";
            default:
                throw new Exception(
                    "Unexpected AudioRedirectionMode:" + mode);
        }
    }

    public static AudioRedirectionMode GetAudioRedirectionMode(
        string text) {
        // Example: "Do not play" fails at m = 0 and 1 and matches NoSound at m = 2. Text that
        // matches no mode, null included, ends the loop and throws.
        for (int m = 0; m < (int)AudioRedirectionMode._End; ++m) {
            AudioRedirectionMode mode = ( AudioRedirectionMode )m;
            if (text == GetAudioRedirectionText(mode)) {
                return mode;
            }
        }
        throw new Exception(
            "Can't match AudioRedirectionMode text: " + text);
    }

    public static string GetKeyboardHookText(KeyboardHookMode mode) {
        switch (mode) {
            case KeyboardHookMode.Client:
                return "On the local computer";
            case KeyboardHookMode.Remote:
                return "On the remote computer";
            case KeyboardHookMode.FullScreenClient:
                return "In full screen mode only";
            default:
                throw new Exception(
                    "Unexpected KeyboardHookMode:" + mode);
        }
    }

    public static KeyboardHookMode GetKeyboardHookMode(
        string text) {
        for (int m = 0; m < (int)KeyboardHookMode._End; ++m) {
            KeyboardHookMode mode = ( KeyboardHookMode )m;
            if (text == GetKeyboardHookText(mode)) {
                return mode;
            }
        }
        throw new Exception(
            "Can't match KeyboardHookMode text: " + text);
    }

    /// <summary>
    /// The owning server is stored before the control is registered with the main form, and both
    /// steps run between BeginInit and EndInit of the ActiveX control.
    /// </summary>
    public Client(Server server) {
        ((ISupportInitialize)(this)).BeginInit();
        this.server = server;
        MainForm.TheForm.AddClient(this);
        ((ISupportInitialize)(this)).EndInit();
    }

    public void GoFullScreen() {
        AdvancedSettings2.SmartSizing = false;
    }

    /// <summary>
    /// Restores the scaling that SetIsThumbnail chose: on for a thumbnail, off for a full-size
    /// view.
    /// </summary>
    public void LeaveFullScreen() {
        AdvancedSettings2.SmartSizing = server.GetIsThumbnail();
    }

    protected override void OnGotFocus(EventArgs e) {
        server.GetLabel().Activate();
        base.OnGotFocus(e);
    }

    protected override void OnLostFocus(EventArgs e) {
        server.GetLabel().Deactivate();
        base.OnLostFocus(e);
    }

    protected override void WndProc(ref Message m) {
        // Remap WM_MOUSEACTIVATE to WM_SETFOCUS
        if (m.Msg == 33)
            m.Msg = 0x7;
        // Call base
        base.WndProc(ref m);
    }

    /// <summary>
    /// Update the ActiveX control's Text properties to
    /// take care of the normal vs. thumbnail mode cases.
    /// </summary>
    public void SetText() {
        if (server.GetIsThumbnail()) {
            ConnectingText = "Connecting";
            DisconnectedText = "Disconnected";
        }
        else {
            // For a server named host1 this gives "Connecting to host1". SetIsThumbnail and a
            // settings change call this again, so the captions follow the current mode and name.
            ConnectingText = "Connecting to " + server.serverName;
            DisconnectedText = "Disconnected from " + server.serverName;
        }
    }
}

} // RDCMan
