/*
 * Describes one diagnosed condition by error code, message, log level and severity, plus an
 * optional list of text parameters. The equality operators treat two instances with the same
 * ErrorCode as equal, and DiagnosisRunningInfo relies on this to tell new conditions from ones
 * already reported.
 */
namespace Obdalio.Diagnosis
{
    public class XException
    {
        public XException(int errCode, string msg, ExceptionLogLevel logLevel, ExceptionLevel exceptionLevel)
        {
            ErrorCode = errCode;
            Message = msg;
            Loglevel = logLevel;
            ExceptionLevel = exceptionLevel;
            // Records the time of construction, so each run of a check stamps a fresh time.
            ExceptionDateTime = DateTime.Now;
        }

        public int ErrorCode { get; private set; }
        public string Message { get => _Message; private set => _Message = value; }
        public string Causes { get => _Causes; private set => _Causes = string.Empty; }
        public string Solution { get => _Solution; private set => _Solution = value; }
        public ExceptionLogLevel Loglevel { get => _Loglevel; private set => _Loglevel = value; }
        public ExceptionLevel ExceptionLevel { get; private set; }
        public DateTime ExceptionDateTime { get; private set; }
        /// <summary>
        /// Null until AddParam or AddParams is first called.
        /// </summary>
        public IReadOnlyList<string> Params { get => _Params; }

        /// <summary>
        /// Both operands must be non-null, since ErrorCode is read from each. Equals and
        /// GetHashCode are not overridden, so List.Remove and dictionary lookups still use
        /// reference identity.
        /// </summary>
        public static bool operator==(XException lEx, XException rEx)
        {
            return lEx.ErrorCode == rEx.ErrorCode;
        }

        public static bool operator!=(XException lEx, XException rEx)
        {
            return lEx.ErrorCode != rEx.ErrorCode;
        }
        public bool SpecialFlag { get => specialFlag; set => specialFlag = value; }
        public void AddParam(string paramValueText)
        {
            if (_Params == null) _Params = new List<string>();
            // Null or empty text is skipped, while AddParams adds every array element as given,
            // empty strings included.
            if (!string.IsNullOrEmpty(paramValueText)) _Params.Add(paramValueText);
        }
        public void AddParams(params string[] paramValues)
        {
            if (_Params == null) _Params = new List<string>();
            if (paramValues != null && paramValues.Length > 0)
            {
                _Params.AddRange(paramValues);
            }
        }
        public void ClearParams()
        {
            if(_Params != null) _Params.Clear();
        }
        /// <summary>
        /// Returns false for an index outside the list; with two parameters, index 2 returns false
        /// and nothing changes.
        /// </summary>
        public bool RemoveParam(int index)
        {
            if(_Params != null && index >= 0 && index < _Params.Count)
            {
                _Params.RemoveAt(index);
                return true;
            }
            return false;
        }
        #region [ 멤버 필드 ]
        private string _Message = string.Empty;
        private string _Causes = string.Empty;
        private string _Solution = string.Empty;
        private ExceptionLogLevel _Loglevel = ExceptionLogLevel.None;
        List<string> _Params = null;
        private bool specialFlag = false;
        #endregion -------------------------
    }
}
