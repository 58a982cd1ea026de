/*
 * Keeps one check's next due time and its last reported exceptions, and turns each new result into
 * a diff. DiagnosisManager calls UpdateExceptions after every run, then reads the three lists to
 * update the ExceptionManager. Exceptions are matched by XException ==, which compares only
 * ErrorCode.
 */
namespace Obdalio.Diagnosis
{
    internal class DiagnosisRunningInfo
    {
        #region [ 속성 ]
        public DateTime NextExecutingTime { get; set; }
        public IReadOnlyList<XException> Existings { get => _Existings; }
        public IReadOnlyList<XException> Disappeared { get => _Disappeared; }
        public IReadOnlyList<XException> Increased { get => _Increased; }
        #endregion -----------------------

        #region [ 멤버 필드 ]
        private List<XException> _Existings = new List<XException>();
        private List<XException> _Disappeared = new List<XException>();
        private List<XException> _Increased = new List<XException>();
        #endregion -------------------------

        #region [ Public 메서드 ]
        public DiagnosisRunningInfo()
        {
            NextExecutingTime = DateTime.Now;
        }
        /// <summary>
        /// Example: with Existings {101, 102} and a result {102, 103}, Disappeared becomes {101},
        /// Increased becomes {103} and Existings becomes {102, 103}. A null or empty result moves
        /// all of Existings into Disappeared. Existings takes the new instances, so code 102 now
        /// refers to the latest object.
        /// </summary>
        public void UpdateExceptions(List<XException>? occuredExceptions)
        {
            _Disappeared.Clear();
            _Increased.Clear();

            if (occuredExceptions == null || occuredExceptions.Count == 0)
            {
                _Disappeared.AddRange(_Existings);
                _Existings.Clear();
            }
            else
            {
                foreach (var item in _Existings)
                {
                    bool isExisting = occuredExceptions.Exists(other => other == item);
                    if (!isExisting) _Disappeared.Add(item);
                }

                foreach (var item in occuredExceptions)
                {
                    bool isExisting = _Existings.Exists(other => other == item);
                    if (!isExisting) _Increased.Add(item);
                }

                _Existings.Clear();
                _Existings.AddRange(occuredExceptions);
            }
        }
        #endregion ---------------------
    }
}
