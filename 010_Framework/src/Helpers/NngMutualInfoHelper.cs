using Configuration;

namespace Framework
{
    /// <summary>Texts for the error codes the service replies with (language key ErrorMessage_{code}).</summary>
    public static class NngMutualInfoHelper
    {
        public static string GetSystemErrorMessage(int code, params object[] args)
        {
            string text = LanguageHelper.LanguageResource["ErrorMessage_" + code];
            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
