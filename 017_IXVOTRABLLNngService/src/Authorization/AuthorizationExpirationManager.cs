using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.NngComm.BusinessModel.SysData;

namespace IXVOTRA.BLL.AuthoriaztionManager
{
    /// <summary>
    /// Time-limited authorization over the tiers T0-T4 of AuthorizationExpirationConfig. A tier that
    /// is not authorized expires on its date: from AdvancePrompt days before it the user is prompted,
    /// from the date on a password (authorization code) is needed. The date set for a tier is kept as
    /// its Old date; changing the system date moves the dates of unauthorized tiers by the amount the
    /// clock really moved, so setting the clock back gains no time, and a reset puts a tier back to its Old date.
    /// The code that turns an ID into an authorization code is not part of this program: none is
    /// made, so no entered code matches.
    /// </summary>
    public class AuthorizationExpirationManager
    {
        static AuthorizationExpirationManager _Entity;
        public static AuthorizationExpirationManager Entity => _Entity ??= new AuthorizationExpirationManager(AuthorizationExpirationConfig.Entity, true);

        const int TierCount = 5;
        readonly AuthorizationExpirationConfig _Config;
        readonly bool _Save;
        DateTime _PromptAuthorizedDate = DateTime.MinValue;

        public AuthorizationExpirationManager(AuthorizationExpirationConfig config, bool save = false)
        {
            _Config = config;
            _Save = save;
        }

        public List<DateTime> dtList => Enumerable.Range(0, TierCount).Select(GetDateByNumber).ToList();

        public bool Enable
        {
            get => _Config.Enable;
            set { _Config.Enable = value; Save(); }
        }

        public DateTime GetDateByNumber(int i) => i switch { 0 => _Config.T0, 1 => _Config.T1, 2 => _Config.T2, 3 => _Config.T3, _ => _Config.T4 };

        public DateTime GetOldDateByNumber(int i) => i switch { 0 => _Config.T0_Old, 1 => _Config.T1_Old, 2 => _Config.T2_Old, 3 => _Config.T3_Old, _ => _Config.T4_Old };

        public bool GetDateAuthorizedState(int i) => i switch
        {
            0 => _Config.IsAuthorized_T0, 1 => _Config.IsAuthorized_T1, 2 => _Config.IsAuthorized_T2, 3 => _Config.IsAuthorized_T3, _ => _Config.IsAuthorized_T4
        };

        void SetDate(int i, DateTime date)
        {
            switch (i)
            {
                case 0: _Config.T0 = date; break;
                case 1: _Config.T1 = date; break;
                case 2: _Config.T2 = date; break;
                case 3: _Config.T3 = date; break;
                default: _Config.T4 = date; break;
            }
        }

        void SetOldDate(int i, DateTime date)
        {
            switch (i)
            {
                case 0: _Config.T0_Old = date; break;
                case 1: _Config.T1_Old = date; break;
                case 2: _Config.T2_Old = date; break;
                case 3: _Config.T3_Old = date; break;
                default: _Config.T4_Old = date; break;
            }
        }

        void SetAuthorized(int i, bool authorized)
        {
            switch (i)
            {
                case 0: _Config.IsAuthorized_T0 = authorized; break;
                case 1: _Config.IsAuthorized_T1 = authorized; break;
                case 2: _Config.IsAuthorized_T2 = authorized; break;
                case 3: _Config.IsAuthorized_T3 = authorized; break;
                default: _Config.IsAuthorized_T4 = authorized; break;
            }
        }

        void Save()
        {
            if (_Save)
                MfrConfigManager.SetAuthorizationExpirationConfig(_Config);
        }

        public void SetDateByNumber(int i, DateTime date, bool authorized)
        {
            SetDate(i, date.Date);
            SetOldDate(i, date.Date);
            SetAuthorized(i, authorized);
            Save();
        }

        public void ResetSingleDate(int i)
        {
            SetDate(i, GetOldDateByNumber(i));
            Save();
        }

        public void ResetAllDate()
        {
            for (int i = 0; i < TierCount; i++)
                SetDate(i, GetOldDateByNumber(i));
            Save();
        }

        /// <summary>
        /// Not authorized and with an expiry date (a date never set reads as the last day).
        /// </summary>
        bool IsPending(int i) => !GetDateAuthorizedState(i) && GetDateByNumber(i).Date < DateTime.MaxValue.Date;

        /// <summary>
        /// Days left until the nearest unauthorized tier expires (negative once past), int.MaxValue
        /// when no tier is pending.
        /// </summary>
        public int MinUnauthorizedToPrompt => Enumerable.Range(0, TierCount)
            .Where(IsPending)
            .Select(i => (int)(GetDateByNumber(i).Date - DateTime.Today).TotalDays)
            .DefaultIfEmpty(int.MaxValue).Min();

        public bool IsNeedPassword => Enable && MinUnauthorizedToPrompt <= 0;

        /// <summary>
        /// Within the prompt window; a prompt the user has answered today stays quiet until tomorrow,
        /// while a password is needed.
        /// </summary>
        public bool isNeedPrompt => Enable && (IsNeedPassword || MinUnauthorizedToPrompt <= _Config.AdvancePrompt && _PromptAuthorizedDate != DateTime.Today);

        public void AuthorizePromptDate() => _PromptAuthorizedDate = DateTime.Today;

        /// <summary>
        /// The ID the user reads out to get an authorization code.
        /// </summary>
        public string GetIDCode(bool isAuthorized, string sn, string model) => $"{model}-{sn}-{(isAuthorized ? 1 : 0)}";

        /// <summary>
        /// No code generator is part of the program: null, which no entered code equals.
        /// </summary>
        public string GetAuthorizationCode(string id) => null;

        public void OnDateTimeSettingChanged_Handler(NngSystemDateChange change)
        {
            // The change the clock really made: none where setting it had no effect.
            var days = (DateTime.Today
                - new DateTime(change.OldSystemDate.Year, change.OldSystemDate.Month, change.OldSystemDate.Day)).TotalDays;
            for (int i = 0; i < TierCount; i++)
            {
                if (IsPending(i))
                    SetDate(i, GetDateByNumber(i).AddDays(days));
            }
            Save();
        }
    }
}
