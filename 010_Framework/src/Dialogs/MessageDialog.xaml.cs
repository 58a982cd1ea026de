/*
 * Shows modal message windows whose Yes button sets DialogResult to true and whose No button sets
 * it to false. The subclasses only choose the icon glyph and button texts, mostly from
 * LanguageHelper's resource. Passing null as the No text hides the second button, which leaves a
 * single-button dialog.
 */
using System.Windows;
using Configuration;

namespace Framework
{
    /// <summary>
    /// A message with an OK (or Yes) button and, for questions, a No button. ShowDialog returns true for
    /// OK/Yes, false for No or when the window is closed.
    /// </summary>
    public partial class MessageDialog : Window
    {
        public MessageDialog(string title, string message, string icon, string yesText, string noText)
        {
            InitializeComponent();
            // Owner is the active window, so the dialog opens over it.
            Owner = WindowBase.ActiveWindow;
            Title = title;
            tbIcon.Text = icon;
            tbMessage.Text = message;
            btnYes.Content = yesText;
            btnNo.Content = noText;
            // Only null hides the No button; an empty string still shows it, with no text.
            btnNo.Visibility = noText == null ? Visibility.Collapsed : Visibility.Visible;
            // The sound plays when the dialog is constructed, before ShowDialog is called, and
            // only when prompt tones are enabled.
            if (MaterialDesignThemesBase.SoundHelper.IsEnablePromptTone) MaterialDesignThemesBase.SoundHelper.PlayShowDialog();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e) => DialogResult = true;

        private void btnNo_Click(object sender, RoutedEventArgs e) => DialogResult = false;

        /// <summary>
        /// A null or empty text falls back to the resource entry for key; for example, Text("",
        /// "LAN_Yes") gives the LAN_Yes entry.
        /// </summary>
        internal static string Text(string text, string key) => string.IsNullOrEmpty(text) ? LanguageHelper.LanguageResource[key] : text;
    }

    public class InformationDialog : MessageDialog
    {
        /// <summary>
        /// isSuccess picks the check mark, otherwise the cross; either way only OK is shown.
        /// </summary>
        public InformationDialog(string title, string message, bool isSuccess = true)
            : base(title, message, isSuccess ? "✔" : "✖", LanguageHelper.LanguageResource["LAN_OK"], null)
        {
        }
    }

    public class ErrorInfoDialog : MessageDialog
    {
        public ErrorInfoDialog(string title, string message)
            : base(title, message, "✖", LanguageHelper.LanguageResource["LAN_OK"], null)
        {
        }
    }

    public class WarningInfoDialog : MessageDialog
    {
        /// <summary>
        /// With isShowCancel false, null is passed and only OK shows; when shown, Cancel sets
        /// DialogResult to false like No.
        /// </summary>
        public WarningInfoDialog(string title, string message, bool isShowCancel = true)
            : base(title, message, "⚠", LanguageHelper.LanguageResource["LAN_OK"], isShowCancel ? LanguageHelper.LanguageResource["LAN_Cancel"] : null)
        {
        }
    }

    /// <summary>Yes/No question; empty button texts take the language's Yes and No.</summary>
    public class QuestionDialog : MessageDialog
    {
        /// <summary>
        /// The empty defaults make Text fall back to the language's Yes and No.
        /// </summary>
        public QuestionDialog(string title, string message, string yesText = "", string noText = "")
            : base(title, message, "?", Text(yesText, "LAN_Yes"), Text(noText, "LAN_No"))
        {
        }
    }
}
