/*
 * Holds one shared set of authorization-expiry settings: an enable switch, a reminder lead time in
 * days, an authorized flag for each of T0 to T4, and a current and an _Old date for each of them.
 * The Entity getter builds the single instance lazily by asking MfrConfigManager for it on first
 * use, then caches it for all later reads. Every property is a plain value with a default, and
 * callers read and write the shared instance directly.
 */
using System;

namespace IXVOTRA.ConfigCenter.Config
{
    public class AuthorizationExpirationConfig
    {
        #region 单例初始化
        /// <summary>
        /// Private lock object used only by the Entity getter, so that two threads reaching the
        /// first read together do not both call the loader.
        /// </summary>
        private static object locker = new object();
        private static AuthorizationExpirationConfig _Entity = null;
        public static AuthorizationExpirationConfig Entity
        {
            get
            { 
                // The outer check lets every read after the first return the cached instance
                // without taking the lock.
                if (_Entity == null)
                {
                    lock (locker)
                    {
                        // Checked again under the lock, so a thread that waited while another
                        // thread loaded the instance finds it already set and does not load a
                        // second time.
                        if (_Entity == null)
                        {
                            // If the loader returns null, _Entity stays null, so each later read
                            // takes the lock again, calls the loader again and hands null to its
                            // caller.
                            _Entity = MfrConfigManager.GetAuthorizationExpirationConfig();
                        }
                    }
                }
                return _Entity;
            }
        }
        #endregion

        #region 属性

        #region 使能
        /// <summary>
        /// Off by default, so a newly constructed instance reports the feature as disabled.
        /// </summary>
        private bool _Enable = false;
        public bool Enable
        {
            get => _Enable;
            set
            {
                // The comparison only skips storing an equal value and does no other work in
                // either branch, so it has the same effect as a plain store; every setter below
                // follows this pattern.
                if (_Enable != value)
                {
                    _Enable = value;
                }
            }
        }
        #endregion

        #region 提前提醒天数
        /// <summary>
        /// Defaults to 7, and the setter accepts any int, including zero and negative values.
        /// </summary>
        private int _AdvancePrompt = 7;
        public int AdvancePrompt
        {
            get => _AdvancePrompt;
            set
            {
                if (_AdvancePrompt != value)
                {
                    _AdvancePrompt = value;
                }
            }
        }
        #endregion

        #region T0-T4是否授权
        /// <summary>
        /// All five flags start false, so nothing counts as authorized until a value is set or
        /// loaded.
        /// </summary>
        private bool _IsAuthorized_T0 = false;
        public bool IsAuthorized_T0
        {
            get => _IsAuthorized_T0;
            set
            {
                if (_IsAuthorized_T0 != value)
                {
                    _IsAuthorized_T0 = value;
                }
            }
        }
        private bool _IsAuthorized_T1 = false;
        public bool IsAuthorized_T1
        {
            get => _IsAuthorized_T1;
            set
            {
                if (_IsAuthorized_T1 != value)
                {
                    _IsAuthorized_T1 = value;
                }
            }
        }
        private bool _IsAuthorized_T2 = false;
        public bool IsAuthorized_T2
        {
            get => _IsAuthorized_T2;
            set
            {
                if (_IsAuthorized_T2 != value)
                {
                    _IsAuthorized_T2 = value;
                }
            }
        }
        private bool _IsAuthorized_T3 = false;
        public bool IsAuthorized_T3
        {
            get => _IsAuthorized_T3;
            set
            {
                if (_IsAuthorized_T3 != value)
                {
                    _IsAuthorized_T3 = value;
                }
            }
        }
        private bool _IsAuthorized_T4 = false;
        public bool IsAuthorized_T4
        {
            get => _IsAuthorized_T4;
            set
            {
                if (_IsAuthorized_T4 != value)
                {
                    _IsAuthorized_T4 = value;
                }
            }
        }
        #endregion

        #region T0-T4授权过期时间
        /// <summary>
        /// Because it is static and readonly, one string is shared by all instances and cannot be
        /// replaced after type initialization.
        /// </summary>
        private static readonly string Authorization_Setting = "Authorization_Setting";
        /// <summary>
        /// DateTime.MaxValue is later than every other DateTime, so an unset date compares as later
        /// than any real date.
        /// </summary>
        private DateTime _T0 = DateTime.MaxValue;
        public DateTime T0
        {
            get => _T0;
            set
            {
                if (_T0 != value)
                {
                    _T0 = value;
                }
            }
        }
        /// <summary>
        /// Each T date has a matching _Old property with the same MaxValue default; they are
        /// separate fields, and no setter copies one into the other.
        /// </summary>
        private DateTime _T0_Old = DateTime.MaxValue;
        public DateTime T0_Old
        {
            get => _T0_Old;
            set
            {
                if (_T0_Old != value)
                {
                    _T0_Old = value;
                }
            }
        }
        private DateTime _T1 = DateTime.MaxValue;
        public DateTime T1
        {
            get => _T1;
            set
            {
                if (_T1 != value)
                {
                    _T1 = value;
                }
            }
        }

        private DateTime _T1_Old = DateTime.MaxValue;
        public DateTime T1_Old
        {
            get => _T1_Old;
            set
            {
                if (_T1_Old != value)
                {
                    _T1_Old = value;
                }
            }
        }
        private DateTime _T2 = DateTime.MaxValue;
        public DateTime T2
        {
            get => _T2;
            set
            {
                if (_T2 != value)
                {
                    _T2 = value;
                }
            }
        }

        private DateTime _T2_Old = DateTime.MaxValue;
        public DateTime T2_Old
        {
            get => _T2_Old;
            set
            {
                if (_T2_Old != value)
                {
                    _T2_Old = value;
                }
            }
        }
        private DateTime _T3 = DateTime.MaxValue;
        public DateTime T3
        {
            get => _T3;
            set
            {
                if (_T3 != value)
                {
                    _T3 = value;
                }
            }
        }

        private DateTime _T3_Old = DateTime.MaxValue;
        public DateTime T3_Old
        {
            get => _T3_Old;
            set
            {
                if (_T3_Old != value)
                {
                    _T3_Old = value;
                }
            }
        }
        private DateTime _T4 = DateTime.MaxValue;
        public DateTime T4
        {
            get => _T4;
            set
            {
                if (_T4 != value)
                {
                    _T4 = value;
                }
            }
        }

        private DateTime _T4_Old = DateTime.MaxValue;
        public DateTime T4_Old
        {
            get => _T4_Old;
            set
            {
                if (_T4_Old != value)
                {
                    _T4_Old = value;
                }
            }
        }
        #endregion

        #endregion
    }

}
