/*
 * Keeps the set of currently active exceptions across all checks, keyed by ErrorCode. It announces
 * changes through OnExceptionChanged. DiagnosisManager calls Update from its worker thread with
 * each check's diff.
 */
namespace Obdalio.Diagnosis
{
    public class ExceptionManager
    {
        #region [ 속성들 ]
        public IReadOnlyDictionary<int, XException> ExceptionDictionary { get => _ExceptionDic; }
        #endregion

        #region [ 공용 이벤트 ]
        /// <summary>
        /// Arguments are the newly raised exceptions first, then the ones that cleared.
        /// </summary>
        public event Action<IReadOnlyList<XException>, IReadOnlyList<XException>>? OnExceptionChanged = null;
        #endregion ---------------------------------------------------------------------------

        #region [ 필드 ]
        private Dictionary<int, XException> _ExceptionDic = new Dictionary<int, XException>();
        #endregion ------------------------------------------------------------------------------
        public ExceptionManager()
        {

        }
        public void Update(IReadOnlyList<XException> existingExceptions, IReadOnlyList<XException> increasedExceptions, IReadOnlyList<XException> disappearedExceptions)
        {
            // Cleared codes are removed first, then each current exception is inserted or
            // replaced, so the stored object is the latest one reported for its code.
            foreach (var item in disappearedExceptions)
            {
                _ExceptionDic.Remove(item.ErrorCode);
            }

            foreach (var item in existingExceptions)
            {
                _ExceptionDic[item.ErrorCode] = item;
            }

            // Raised only when the diff is not empty; a run that repeats the same codes stays
            // silent.
            if (OnExceptionChanged != null && (increasedExceptions.Count > 0 || disappearedExceptions.Count > 0)) OnExceptionChanged(increasedExceptions, disappearedExceptions);
        }
    }
}
