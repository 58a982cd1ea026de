/*
 * Lightweight row for listing saved pressure switch tests, with IsChecked raising change
 * notifications for selection. Parse builds a row from a database summary record and formats the
 * ticks as local time without seconds. GetDBTestSimpleInfo builds that summary record from save
 * info, including Model and SN, which the row itself does not keep. Both return null if anything
 * throws, such as a null argument.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IXVOTRA.DataCenter.Data.DB;

namespace IXVOTRA.UI.ViewModels
{
    public class PressureSwitchTestSimpleInfo : ObservableObject
    {
        public string ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 执行人
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// The raw ticks are kept alongside the formatted ExecuteDateTime text.
        /// </summary>
        public long ExecuteDateTimeTicks { get; set; }

        public string ExecuteDateTime { get; set; }

        private bool _IsChecked = false;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { SetProperty(ref _IsChecked, value); }
        }

        public static PressureSwitchTestSimpleInfo Parse(DBPressureSwitchTestSimpleInfo dbTestSimpleInfo)
        {
            try
            {
                var testSimpleInfo = new PressureSwitchTestSimpleInfo();
                testSimpleInfo.ID = dbTestSimpleInfo.ID;
                testSimpleInfo.Name = dbTestSimpleInfo.Name;
                testSimpleInfo.Operator = dbTestSimpleInfo.Operator;
                testSimpleInfo.ExecuteDateTimeTicks = dbTestSimpleInfo.ExecuteDateTimeTicks;
                // The display text is derived from the same ticks copied above, so the two fields
                // stay consistent.
                testSimpleInfo.ExecuteDateTime = DateTimeHelper.Format_Local_WithoutSecond(dbTestSimpleInfo.ExecuteDateTimeTicks);
                return testSimpleInfo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The caller supplies the id, and the execution time is stored as ticks.
        /// </summary>
        public static DBPressureSwitchTestSimpleInfo GetDBTestSimpleInfo(string id, PressureSwitchSaveInfo saveInfo)
        {
            try
            {
                var dbTestSimpleInfo = new DBPressureSwitchTestSimpleInfo()
                {
                    ID = id,
                    Name = saveInfo.Name,
                    Operator = saveInfo.Operator,
                    ExecuteDateTimeTicks = saveInfo.ExecuteDateTime.Ticks,
                    Model= saveInfo.Model,
                    SN= saveInfo.SN,
                };
                return dbTestSimpleInfo;
            }
            catch
            {
                return null;
            }
        }
    }
}
