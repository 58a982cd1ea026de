/*
 * Wraps one pressure module's ASCII command set. Each method builds an AsciiCommand from the
 * module address, a command string and the proxy flag held in CommParams. It sends the command
 * through the dispatcher, sometimes with an AsciiPolicy timeout in milliseconds, and turns the
 * AsciiResponse into a bool plus parsed out values. Reads split the response data on ':' and parse
 * numbers with the invariant culture, while writes mostly check only ResponsedDataIsOK. Several
 * flows depend on call order: the range change, the stop-set-start reading-rate change, and
 * calibration start, points, submit and date. Static helpers take PMCommParams directly, so
 * baud-rate switching and probing can run without an instance.
 */
using Obdalio.Comm.Dispatcher;
using Obdalio.Core;
using Obdalio.Log;
using Obdalio.Protocols.Ascii;
using System.Globalization;
using System.Text;

using C = Obdalio.Core;
using XC = Obdalio.Comm.Client;
using Obdalio.DotNetEx;

namespace Obdalio.Business.PressureModule.Commands;

public partial class TelveriaPressureModuleCommands : IModuleCommands
{
    /// <summary>
    /// Sentinel instance built from the Empty feature and the Empty parameters; IsNullOrEmpty
    /// compares against this exact object.
    /// </summary>
    public static readonly TelveriaPressureModuleCommands Empty = new TelveriaPressureModuleCommands(TelveriaPressureModuleFeature.Empty, PMCommParams.Empty);

    /// <summary>
    /// Read by GetCalDate, SetCalDate and the submit-with-date methods to decide whether a
    /// calibration date command is sent and which one.
    /// </summary>
    public TelveriaPressureModuleFeature Feature { get; private set; }
    public PMCommParams CommParams { get; private set; }

    /// <summary>
    /// Pass-through views of CommParams; every instance command in this class is built from Address
    /// and IsProxied and sent through Dispatcher.
    /// </summary>
    public byte Address => this.CommParams.Address;
    public IDispatcher? Dispatcher => this.CommParams.Dispatcher;
    public bool IsProxied => this.CommParams.IsProxied;

    public TelveriaPressureModuleCommands(TelveriaPressureModuleFeature feature, PMCommParams commParams)
    {
        this.Feature = feature;
        this.CommParams = commParams;
    }

    /// <summary>
    /// Sends a caller-supplied command string with a 1500 ms policy. Data is copied from any
    /// response, even one that fails the normal-response check, so the caller can still see the
    /// module's reply text when the method returns false.
    /// </summary>
    public bool ForwardCommand(string cmd, out string data)
    {
        data = string.Empty;
        var cmdObj = new AsciiCommand(this.Address, cmd, this.IsProxied) as ICommand;
        var res = this.Dispatcher.Execute(cmdObj, new AsciiPolicy(1500)) as AsciiResponse;
        if (res != null)
        {
            data = res.Data;
            if (!AsciiResponse.IsNullOrNotNormalResponse(res))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same as the two-argument overload but also hands back the raw Response text, again filled
    /// even when the method returns false.
    /// </summary>
    public bool ForwardCommand(string cmd, out string data, out string responseData)
    {
        data = string.Empty;
        responseData = string.Empty;
        var cmdObj = new AsciiCommand(this.Address, cmd, this.IsProxied) as ICommand;
        var res = this.Dispatcher.Execute(cmdObj, new AsciiPolicy(1500)) as AsciiResponse;
        if (res != null)
        {
            data = res.Data;
            responseData = res.Response;
            if (!AsciiResponse.IsNullOrNotNormalResponse(res))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 读取通讯模块通讯固件版本
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool GetFirmwareVersion(out string value)
    {
        value = string.Empty;
        var cmd = new AsciiCommand(this.Address, "R:OVER::", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (!AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            value = response.Data;
            // Colons in the reply data become dots, so a reply of "1:2:3" is returned as "1.2.3".
            if (value != null && value.Contains(':'))
                value = value.Replace(':', '.');
            return true;
        }
        return false;
    }

    /// <summary>
    /// 读取模块序列号
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public virtual bool GetSerialNumber(out string value)
    {
        value = string.Empty;
        string cmdStr = "R:OTYPE::";
        var cmd = new AsciiCommand(this.Address, cmdStr, this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (!AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            // Strips trailing spaces and colons, so data "AB12 ::" is returned as "AB12".
            value = response.Data.TrimEnd([' ', ':']);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 读取测量范围值及单位
    /// </summary>
    /// <param name="lower"></param>
    /// <param name="upper"></param>
    /// <param name="pressureUnitId"></param>
    /// <param name="type"></param>
    /// <param name="accuracy_byte"></param>
    /// <returns></returns>
    internal bool GetRange(out float lower, out float upper, out int pressureUnitId, out C.PressureType type, out byte accuracy_byte)
    {
        // Lower and upper start as NaN, but any failed float.TryParse below overwrites them with
        // 0. The reply to R:ORAN is read as: field 0 lower with unit suffix, field 1 upper,
        // optional field 2 pressure type, optional field 3 accuracy byte.
        lower = upper = float.NaN;
        pressureUnitId = 0;
        type = default;
        accuracy_byte = 0;
        var cmd = new AsciiCommand(this.Address, "R:ORAN::", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        try
        {
            if (!AsciiResponse.IsNullOrNotNormalResponse(response))
            {
                // Fewer than two fields falls through to return false with every out value still
                // at its default.
                string[] items = response.Data.Split(':');
                if (items != null && items.Length >= 2)
                {
                    string pUnitString = string.Empty;

                    // Finds the first ASCII letter in field 0 and takes everything from there as
                    // the unit text. For example "-100.0kPa" gives unit "kPa", and the number part
                    // "-100.0" is parsed below.
                    for (int i = 0; i < items[0].Length; i++)
                    {
                        if (items[0][i] >= 'A' && items[0][i] <= 'Z' || items[0][i] >= 'a' && items[0][i] <= 'z')
                        {
                            pUnitString = items[0].Substring(i, items[0].Length - i);
                            break;
                        }
                    }

                    // A unit name the map does not resolve falls back to kPa instead of failing
                    // the read.
                    if (TelveriaPressureModuleUnitMap.GetUnitByCommandsPUnitName(pUnitString) is not PressureUnit pUnit)
                    {
                        pUnit = PressureUnit.kPa;
                    }
                    pressureUnitId = pUnit.Id;
                    // The unit text is removed from both limits before parsing. If field 0 holds
                    // no letter, the unit text is empty, string.Replace throws on the empty
                    // pattern, and the catch turns that into false.
                    float.TryParse(items[0].Trim().Replace(pUnitString, string.Empty), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lower);
                    float.TryParse(items[1].Trim().Replace(pUnitString, string.Empty), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out upper);

                    // Type and accuracy are optional. When they are absent, type stays default and
                    // accuracy_byte stays 0.
                    if (items.Length >= 3)
                        type = PressureTypeConverter.Convert(items[2].Trim());
                    if (items.Length >= 4)
                    {
                        string accuracyString = items[3].Trim();
                        // Only text that IsNumber accepts is used. A number that does not fit a
                        // byte, such as "300", is stored as 0xFE.
                        if (accuracyString.IsNumber())
                        {
                            if (!byte.TryParse(accuracyString, out byte accbyte))
                                accbyte = 0xFE;
                            accuracy_byte = accbyte;
                        }
                    }
                    return true;
                }
            }
            // Reached when the response fails the normal-response check or has fewer than two
            // fields.
            return false;
        }
        catch
        {
            return false;
        }
    }

    public bool GetRange(out float lower, out float upper, out int pressureUnitId, out C.PressureType type, out double accuracyFS)
    {
        // accuracyFS stays NaN whenever the underlying range read fails.
        accuracyFS = double.NaN;
        bool ok = this.GetRange(out lower, out upper, out pressureUnitId, out type, out byte accuracy_byte);
        if (ok)
        {
            // The byte is decoded by TelveriaPressureModuleAccuracy. Unlike GetMultiRangeInfo, a
            // NaN result here still returns true.
            accuracyFS = TelveriaPressureModuleAccuracy.AnalyzeAccuracy(accuracy_byte);
        }
        return ok;
    }

    /// <summary>
    /// Reads R:ONACCY and returns field 0 of the reply as text. An empty reply or an empty first
    /// field gives false.
    /// </summary>
    public bool GetAccuracy(out string accuracy_string)
    {
        accuracy_string = string.Empty;
        var cmd = new AsciiCommand(this.Address, "R:ONACCY::", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            return false;
        }
        if (string.IsNullOrEmpty(response.Data))
        {
            return false;
        }
        // Split never returns null and always has at least one element, so these checks reduce to
        // the empty-field test.
        string[] items = response.Data.Split(':');
        if (items == null || items.Length < 1)
        {
            return false;
        }
        if (string.IsNullOrEmpty(items[0]))
        {
            return false;
        }
        accuracy_string = items[0];
        return true;
    }

    /// <summary>
    /// 零点标定
    /// </summary>
    /// <returns></returns>
    public bool Zero()
    {
        // Zero calibration is accepted only when the reply passes ResponsedDataIsOK; the reply
        // data is not returned.
        var cmd = new AsciiCommand(this.Address, "W:OZERO::", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (AsciiResponse.ResponsedDataIsOK(response))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 绝压校零
    /// </summary>
    /// <returns></returns>
    public bool ABSZero(float kPa)
    {
        // Formats the reference with four decimals and sends it in KPA. For example, 101.325
        // becomes "W:ABSZ:101.3250:KPA". No policy is passed, so the dispatcher's own default
        // timeout applies.
        var cmd = new AsciiCommand(this.Address, $"W:ABSZ:{kPa:F4}:KPA", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponsedDataIsOK(response))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the manufacture date text with trailing spaces and colons removed; the text is not
    /// parsed.
    /// </summary>
    public bool GetMFRDate(out string mfrDate)
    {
        mfrDate = string.Empty;
        var cmd = new AsciiCommand(this.Address, "R:ODATE::", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (!AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            mfrDate = response.Data.TrimEnd(' ', ':');
            return true;
        }
        return false;
    }
    /// <summary>
    /// 修改模块范围
    /// </summary>
    /// <param name="lower"></param>
    /// <param name="upper"></param>
    /// <param name="errorMessage"></param>
    /// <param name="isReload">false leaves out the final OSRAN:1 (a multi-range transfer follows)</param>
    /// <returns></returns>
    public virtual bool ReRange(TelveriaPressureModelCategory model, float lower, float upper, PressureUnit pUnit, out string errorMessage, bool isReload = true)
    {
        // For non-DPS models the range change is three steps, each sent only if the previous one
        // was OK: OSRAN:0, then OCRAN with the new limits and unit, then OSRAN:1. DPS models send
        // only OCRAN.
        errorMessage = string.Empty;

        AsciiResponse? response = null;
        if (model != TelveriaPressureModelCategory.DPS)
        {
            var cmd1 = new AsciiCommand(this.Address, "W:OSRAN:0", this.IsProxied) as ICommand;
            response = this.Dispatcher.Execute(cmd1) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                // Limits use default float formatting with no fixed decimals; the unit name comes
                // from the command unit map.
                var cmd2 = new AsciiCommand(this.Address, $"W:OCRAN:{lower}:{upper}:{TelveriaPressureModuleUnitMap.GetCommandsPUnitNameByPUnit(pUnit)}", this.IsProxied) as ICommand;
                response = this.Dispatcher.Execute(cmd2) as AsciiResponse;
                if (AsciiResponse.ResponsedDataIsOK(response))
                {
                    // With isReload false, the method stops after OCRAN and leaves the final
                    // OSRAN:1 step to the caller.
                    if (!isReload)
                        return true;
                    var cmd3 = new AsciiCommand(this.Address, "W:OSRAN:1", this.IsProxied) as ICommand;
                    response = this.Dispatcher.Execute(cmd3) as AsciiResponse;
                    if (AsciiResponse.ResponsedDataIsOK(response))
                    {
                        return true;
                    }
                }
            }
        }
        else // 德鲁克的压力模块，在G指令下进行修改范围后，无需重启
        {
            var cmd2 = new AsciiCommand(this.Address, $"W:OCRAN:{lower}:{upper}:{TelveriaPressureModuleUnitMap.GetCommandsPUnitNameByPUnit(pUnit)}", this.IsProxied) as ICommand;
            response = this.Dispatcher.Execute(cmd2) as AsciiResponse;

            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }

        // errorMessage carries the data of whichever step was sent last and failed; a null
        // response gives an empty message.
        errorMessage = response != null ? response.Data : string.Empty;
        return false;
    }

    /// <summary>
    /// 读取测量值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    public bool ReadPV(out float[] value, out string unit)
    {
        // Five slots are returned. Slot 0 is the measured value from field 0, and slots 1 to 4 are
        // filled only when the reply has at least five fields. All slots stay NaN on failure.
        value = [float.NaN, float.NaN, float.NaN, float.NaN, float.NaN];
        unit = string.Empty;
        var cmd = new AsciiCommand(this.Address, "R:MRMD::", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (!AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            string[] items = response.Data.Split(':');
            if (items.Length >= 2)
            {
                // Non-numeric text yields NaN rather than failing, so a true result can still
                // carry NaN in slot 0.
                if (items[0].IsNumber())
                    value[0] = float.Parse(items[0], CultureInfo.InvariantCulture);
                else
                    value[0] = float.NaN;
                unit = items[1];

                // 读取过压报警实时值
                if (items.Length >= 5)
                {
                    // Slots 1 to 4 read fields 1 to 4, so slot 1 is parsed from the same field
                    // that was just stored as unit.
                    for (int i = 1; i < 5; i++)
                    {
                        if (items[i].IsNumber())
                            value[i] = float.Parse(items[i], CultureInfo.InvariantCulture);
                        else
                            value[i] = float.NaN;
                    }
                }
                return true;
            }
        }
        return false;
    }

    public virtual bool ReadTemperature(out float value)
    {
        value = 0;
        AsciiCommand cmd = new AsciiCommand(this.Address, "R:OTEMP", this.IsProxied);
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (!AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            // Drops the last two characters of the data before parsing. For example, data
            // "23.50XY" parses "23.50". A failed parse sets value to 0 and returns false.
            if (float.TryParse(response.Data[..^2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Expects two fields: a date "yyyyMMdd" and a time "HHmmss", the same layout SetRTC writes.
    /// Any parse error or invalid date is caught, and the method returns false with
    /// DateTime.MinValue.
    /// </summary>
    public virtual bool GetRTC(out DateTime dateTime)
    {
        dateTime = DateTime.MinValue;
        AsciiCommand cmd = new AsciiCommand(this.Address, "R:RTC", this.IsProxied);
        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            // Trailing spaces and colons are removed first, so a trailing ':' does not create an
            // empty third field.
            var items = response.Data.TrimEnd(' ', ':').Split(':');

            if (items.Length >= 2)
            {
                try
                {
                    int year = int.Parse(items[0].Trim(' ')[..4]);
                    int month = int.Parse(items[0].Trim(' ').Substring(4, 2));
                    int day = int.Parse(items[0].Trim(' ').Substring(6, 2));

                    int hour = int.Parse(items[1].Trim(' ')[..2]);
                    int minute = int.Parse(items[1].Trim(' ').Substring(2, 2));
                    int second = int.Parse(items[1].Trim(' ').Substring(4, 2));

                    dateTime = new DateTime(year, month, day, hour, minute, second);
                    return true;
                }
                catch
                { }
            }
        }
        return false;
    }

    public virtual bool SetRTC(DateTime dateTime)
    {
        // Produces the eight-digit date and six-digit time fields that GetRTC parses back by
        // character position.
        var d = dateTime.ToString("yyyyMMdd");
        var t = dateTime.ToString("HHmmss");
        AsciiCommand cmd = new AsciiCommand(this.Address, $"W:RTC:{d}:{t}", this.IsProxied);
        var res = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponsedDataIsOK(res))
            return true;
        return false;
    }

    public bool ClearOverPItems()
    {
        // Write form of the DANGP command that GetOverPressureRecords reads, using the same 1500
        // ms policy.
        var cmd = new AsciiCommand(this.Address, "W:DANGP", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1500)) as AsciiResponse;
        if (AsciiResponse.ResponsedDataIsOK(response))
            return true;
        return false;
    }

    public virtual bool GetOverPressureRecords(out List<PMOverPressureRecordItem> items)
    {
        // The list is empty rather than null when the read fails or no record parses.
        items = [];
        var cmd = new AsciiCommand(this.Address, "R:DANGP", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1500)) as AsciiResponse;
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            // Records are comma-separated, and each record is space-separated into a value, a
            // "yyyyMMdd" date and an "HHmmss" time.
            var strItems = response.Data.Trim(' ', ':').Split(',');
            for (int i = 0; i < strItems.Length; i++)
            {
                var strSubItem = strItems[i].Trim(' ').Split(' ');
                // A record with fewer than three parts, or a value that does not parse as a float,
                // is skipped. The method still returns true when nothing was added.
                if (strSubItem.Length >= 3)
                {
                    if (float.TryParse(strSubItem[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float kpa))
                    {
                        // Parse failures leave zeros here. A year or month of 0 makes the DateTime
                        // constructor throw, and such a record is skipped. A date field shorter than 8
                        // characters also throws.
                        int.TryParse(strSubItem[1][..4], out int year);
                        int.TryParse(strSubItem[1].Substring(4, 2), out int month);
                        int.TryParse(strSubItem[1].Substring(6, 2), out int day);

                        int.TryParse(strSubItem[2][..2], out int hour);
                        int.TryParse(strSubItem[2].Substring(2, 2), out int min);
                        int.TryParse(strSubItem[2].Substring(4, 2), out int sec);

                        try
                        {
                            // Every record added here is marked as having a date.
                            items.Add(new PMOverPressureRecordItem(kpa, new DateTime(year, month, day, hour, min, sec), true));
                        }
                        catch (ArgumentOutOfRangeException)
                        { }
                    }
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns false without sending anything when no dispatcher is set; otherwise it returns the
    /// raw SELACK data.
    /// </summary>
    public bool ReadSELACK(out string str)
    {
        str = string.Empty;
        if (this.Dispatcher != null)
        {
            var cmd = new AsciiCommand(this.Address, "R:SELACK", this.IsProxied) as ICommand;
            var res = this.Dispatcher.Execute(cmd) as AsciiResponse;
            if (!AsciiResponse.IsNullOrNotNormalResponse(res))
            {
                str = res.Data;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 修改波特率
    /// 只支持修改模块的波特率
    /// </summary>
    /// <param name="baudrate"></param>
    /// <returns></returns>
    public virtual bool SetBaudRate(int baudrate)
    {
        // Always sends OBAUDR with a 2000 ms policy and changes only the module side; the local
        // serial port speed is left as it is.
        var cmd = new AsciiCommand(this.Address, $"W:OBAUDR:{baudrate}", this.IsProxied) as ICommand;
        var resp = this.Dispatcher.Execute(cmd, new AsciiPolicy(2000)) as AsciiResponse;
        if (AsciiResponse.ResponsedDataIsOK(resp))
            return true;
        return false;
    }

    /// <summary>
    /// 修改波特率
    /// 只支持修改模块的波特率
    /// </summary>
    /// <param name="baudrate"></param>
    /// <returns></returns>
    private static bool SetBaudRate(TelveriaPressureModelCategory category, PMCommParams commParams, int baudrate)
    {
        // DPS_EX models take OBAUDR and all other categories take OBAUQ. Only the module is
        // changed here, and ChangeBaudRate switches the local port afterwards.
        string cmdStr = string.Empty;
        if (category == TelveriaPressureModelCategory.DPS_EX)
            cmdStr = "W:OBAUDR";
        else
            cmdStr = "W:OBAUQ";
        var cmd = new AsciiCommand(commParams.Address, $"{cmdStr}:{baudrate}", commParams.IsProxied) as ICommand;
        var resp = commParams.Dispatcher.Execute(cmd, new AsciiPolicy(2000)) as AsciiResponse;
        if (AsciiResponse.ResponsedDataIsOK(resp))
            return true;
        return false;
    }

    /// <summary>
    /// Delegates to the static StartBurstReading with this instance's CommParams; StopBurstReading
    /// does the same for stopping.
    /// </summary>
    public bool StartBurstReading()
    {
        return StartBurstReading(this.CommParams);
    }

    public bool StopBurstReading()
    {
        return StopBurstReading(this.CommParams);
    }

    /// <summary>
    /// 通讯模块测量速度设置接口
    /// </summary>
    /// <param name="seconds"> 测试执行的周期，例如：1 秒， 则喂 1 更精准，单位 s</param>
    /// <param name="count"> 测量并取平均次数 ，例如：1 秒 , 则喂 3</param>
    /// <returns></returns>
    public bool SetMeasurementSpeed(int seconds, int count)
    {
        // Every branch sends the Ordinary mode with the given seconds and count, so the count
        // range test does not change what is sent.
        if (seconds == 1)
        {
            if (count >= 1 && count <= 10)
            {
                return this.SetMeasurementSpeed(PMReadingRateMode.Ordinary, seconds, count);
            }
            else
            {
                return this.SetMeasurementSpeed(PMReadingRateMode.Ordinary, seconds, count);
            }
        }

        // 默认的
        return this.SetMeasurementSpeed(PMReadingRateMode.Ordinary, seconds, count);
    }

    public virtual bool SetMeasurementSpeed(PMReadingRateMode rateMode, int seconds, int count)
    {
        // For example, seconds 1 and count 3 give "W:MTYPE:<mode as int>:1:3".
        string str = $"W:MTYPE:{(int)rateMode}:{seconds}:{count}";
        var cmd = new AsciiCommand(this.Address, str, this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(2000)) as AsciiResponse;
        if (response != null && AsciiResponse.ResponsedDataIsOK(response))
            return true;
        else
            return false;
    }

    public virtual bool GetMeasurementSpeed(out PMReadingRateMode rateMode, out int seconds, out int count)
    {
        // The defaults Ordinary, 1 and 3 are what callers see when the read fails.
        rateMode = PMReadingRateMode.Ordinary;
        seconds = 1;
        count = 3;
        AsciiCommand cmd = new AsciiCommand(this.Address, "R:MTYPE", this.IsProxied);
        var resp = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (!AsciiResponse.IsNullOrNotNormalResponse(resp))
        {
            string[] items = resp.Data.TrimEnd(' ', ':').Split(':');
            if (items.Length >= 3)
            {
                try
                {
                    // Parsing is sequential. If a later field fails, the values already parsed
                    // stay in the out parameters while the method returns false. The mode integer
                    // is cast without range checking.
                    rateMode = (PMReadingRateMode)int.Parse(items[0]);
                    seconds = int.Parse(items[1]);
                    count = int.Parse(items[2]);
                    return true;
                }
                catch { }
            }
        }
        return false;
    }

    /// <summary>
    /// 通讯模块测量速度设置接口
    /// </summary>
    /// <param name="seconds"> 测试执行的周期，例如：1 秒， 则喂 1 更精准，单位 s</param>
    /// <param name="count"> 测量并取平均次数 ，例如：1 秒 , 则喂 3</param>
    /// <returns></returns>
    public virtual bool SetReadingRate(int seconds, int count)
    {
        // Burst reading must stop before the speed changes, and it restarts only after the speed
        // write succeeds. If the speed write fails, burst reading stays stopped and the method
        // returns false.
        if (this.StopBurstReading())
            if (this.SetMeasurementSpeed(seconds, count))
                return this.StartBurstReading();
        return false;
    }

    public bool ResetZero()
    {
        // Sends MZERO with the dispatcher's default timeout, unlike Zero, which sends OZERO with a
        // 500 ms policy.
        var cmd = new AsciiCommand(this.Address, "W:MZERO", this.IsProxied) as ICommand;

        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponsedDataIsOK(response))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 恢复出厂标定值
    /// </summary>
    /// <returns></returns>
    public virtual bool Restore(CalibrationRole role)
    {
        // The manufacturer role sends OFALT alone. Every other role first sends OCFCL:0 and sends
        // OFALT only if that was OK.
        bool ok = false;
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, "W:OFALT::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1500)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                ok = true;
            }
        }
        else
        {
            var cmd = new AsciiCommand(this.Address, "W:OCFCL:0", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1500)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                cmd = new AsciiCommand(this.Address, "W:OFALT::", this.IsProxied) as ICommand;
                response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1500)) as AsciiResponse;
                if (AsciiResponse.ResponsedDataIsOK(response))
                    ok = true;
            }
        }
        return ok;
    }

    /// <summary>
    /// 获取标定状态
    /// </summary>
    /// <param name="manufacturer"></param>
    /// <param name="user"></param>
    /// <param name="calPointCount"></param>
    /// <returns></returns>
    public bool GetCalState(out bool manufacturer, out bool user, out int calPointCount)
    {
        // A normal reply with fewer than three fields still returns true, with the defaults false,
        // false and 2.
        manufacturer = user = false;
        calPointCount = 2;
        var cmd = new AsciiCommand(this.Address, "R:OCALI", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            string[] items = response.Data.Split(':');
            if (items != null && items.Length >= 3)
            {
                manufacturer = items[0].Trim() == "1";
                user = items[1].Trim() == "1";
                // int.Parse is unguarded here, so a non-numeric third field throws to the caller.
                calPointCount = int.Parse(items[2].Trim());
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Manufacturer calibration opens with OCS and user calibration with OCFS; CalSubmit and
    /// CalAbort use matching role-specific commands.
    /// </summary>
    public virtual bool CalStart(CalibrationRole role)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, "W:OCS::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            var cmd = new AsciiCommand(this.Address, "W:OCFS::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    public virtual bool CalAbort(CalibrationRole role)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, "W:OCNO::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            // The user role aborts with OCFOK:0, while CalSubmit sends OCFOK:1: for the same role.
            var cmd = new AsciiCommand(this.Address, "W:OCFOK:0", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 完成校准，提交校准结果
    /// </summary>
    /// <returns></returns>
    public virtual bool CalSubmit(CalibrationRole role)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, "W:OCOK::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            var cmd = new AsciiCommand(this.Address, "W:OCFOK:1:", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 读取校准日
    /// </summary>
    /// <returns></returns>
    public bool GetCalDate(CalibrationRole role, out string date)
    {
        // The feature decides the path. None returns false without sending anything, and OnlyOne
        // reads OCDATE whatever the role.
        date = string.Empty;
        switch (this.Feature.CalDateSupportType)
        {
            case PressureModuleCalDateSupportType.None:
                break;
            case PressureModuleCalDateSupportType.OnlyOne:
                var cmd = new AsciiCommand(this.Address, "R:OCDATE", this.IsProxied) as ICommand;
                var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
                if (!AsciiResponse.IsNullOrNotNormalResponse(response))
                {
                    date = response.Data.TrimEnd(' ', ':');
                    return true;
                }
                break;
            case PressureModuleCalDateSupportType.Both:
                // With both dates supported, the manufacturer role reads ODCAL and any other role
                // reads OFDCAL.
                var cmd2 = new AsciiCommand(this.Address, $"R:{(role == CalibrationRole.Manufacturer ? "ODCAL" : "OFDCAL")}::", this.IsProxied) as ICommand;
                var response2 = this.Dispatcher.Execute(cmd2) as AsciiResponse;
                if (!AsciiResponse.IsNullOrNotNormalResponse(response2))
                {
                    date = response2.Data.TrimEnd(' ', ':');
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// 设置校准日
    /// </summary>
    /// <param name="role"></param>
    /// <param name="date"></param>
    /// <returns></returns>
    public bool SetCalDate(CalibrationRole role, string date)
    {
        // The date string is sent as given, with no format check. The None feature returns false
        // without sending.
        switch (this.Feature.CalDateSupportType)
        {
            case PressureModuleCalDateSupportType.None:
                break;
            case PressureModuleCalDateSupportType.OnlyOne:
                var cmd = new AsciiCommand(this.Address, "W:OCDATE:" + date, this.IsProxied) as ICommand;
                var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
                if (AsciiResponse.ResponsedDataIsOK(response))
                {
                    return true;
                }
                break;
            case PressureModuleCalDateSupportType.Both:
                var cmd2 = new AsciiCommand(this.Address, $"W:{(role == CalibrationRole.Manufacturer ? "ODCAL" : "OFDCAL")}:{date}:", this.IsProxied) as ICommand;
                var response2 = this.Dispatcher.Execute(cmd2, new AsciiPolicy(1000)) as AsciiResponse;
                if (AsciiResponse.ResponsedDataIsOK(response2))
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public virtual bool CalSubmitWithDate(XVersion moduleSWVersion, CalibrationRole role, string date)
    {
        bool ok = false;
        // The date is written only after submit succeeds, and a feature without date support
        // counts as success. If submit passes but the date write fails, the result is false even
        // though the submit already took effect.
        if (this.CalSubmit(role))
        {
            if (this.Feature.CalDateSupportType != PressureModuleCalDateSupportType.None)
            {
                ok = this.SetCalDate(role, date);
            }
            else
                ok = true;
        }
        return ok;
    }

    /// <summary>
    /// 多点标定 - 单步 - 传送标准值进行标定
    /// </summary>
    /// <param name="role"></param>
    /// <param name="pointsCount"></param>
    /// <param name="pointIndex"></param>
    /// <param name="ref_kPa"></param>
    /// <returns></returns>
    public bool CalPointByStep(CalibrationRole role, int pointsCount, int pointIndex, float ref_kPa, PressureUnit innerModulePressureUnit)
    {
        // Maps a step onto a command. With 2 points, step 1 is low and step 2 is high. With 3
        // points, steps 1, 2 and 3 are low, mid and high. Any other combination, such as step 3 of
        // 2, returns false.
        if (pointsCount < 2 || pointsCount > 3)
            return false;
        else if (pointIndex == 1)
        {
            return this.CalLowpoint(role, innerModulePressureUnit, ref_kPa);
        }
        else if (pointIndex == 2)
        {
            if (pointsCount == 2)
                return this.CalHighpoint(role, innerModulePressureUnit, ref_kPa);
            else
                return this.CalMidpoint(role, innerModulePressureUnit, ref_kPa);
        }
        else if (pointIndex == 3)
        {
            if (pointsCount == 3)
                return this.CalHighpoint(role, innerModulePressureUnit, ref_kPa);
        }
        return false;
    }

    protected virtual bool CalLowpoint(CalibrationRole role, PressureUnit innerModulePressureUnit, float value_kpa)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            // The manufacturer role sends the kPa value with five decimals under an R: prefix.
            // Other roles convert the value into the module's inner unit and send W:OCF:Z.
            var cmd1 = new AsciiCommand(this.Address, $"R:MCPAZ:{value_kpa:F5}:", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd1) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            // This pattern fails only when the unit argument is null, and then no command is sent.
            if (innerModulePressureUnit is not PressureUnit toUnit)
                return false;

            float value = PressureUnit.ConvertFromKPa(value_kpa, toUnit);
            var cmd2 = new AsciiCommand(this.Address, $"W:OCF:Z:{value:F5}:", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd2) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }
    protected virtual bool CalMidpoint(CalibrationRole role, PressureUnit innerModulePressureUnit, float value_kpa)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd1 = new AsciiCommand(this.Address, $"R:MCPAM:{value_kpa:F5}:", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd1) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            if (innerModulePressureUnit is not PressureUnit toUnit)
                return false;

            float value = PressureUnit.ConvertFromKPa(value_kpa, toUnit);
            var cmd2 = new AsciiCommand(this.Address, $"W:OCF:M:{value:F5}:", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd2) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    protected virtual bool CalHighpoint(CalibrationRole role, PressureUnit innerModulePressureUnit, float kpa)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            // Manufacturer high point uses MCPAF. The user form below is the only OCF point
            // command with no trailing colon.
            var cmd1 = new AsciiCommand(this.Address, $"R:MCPAF:{kpa:F5}:", this.IsProxied);
            var response = this.Dispatcher.Execute(cmd1) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            if (innerModulePressureUnit is not PressureUnit toUnit)
                return false;

            float value = PressureUnit.ConvertFromKPa(kpa, toUnit);
            var cmd2 = new AsciiCommand(this.Address, $"W:OCF:F:{value:F5}", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd2) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 多点标定 - 单步 - 写入校准数据
    /// 备注：校准数据立即生效；不需要退出校准流程即可读取到写入的数据。
    /// </summary>
    /// <param name="role"></param>
    /// <param name="pointsCount"></param>
    /// <param name="pointIndex"></param>
    /// <param name="ref_kPa"></param>
    /// <param name="cal_kPa"></param>
    /// <returns></returns>
    public bool WriteCalData(CalibrationRole role, int pointsCount, int pointIndex, float ref_kPa, float cal_kPa)
    {
        /*
         *      第一个字段为计数值只能为 2/3，二点校准使用 2；三点校准使用 3，其中 2 表示 Cal1，3 表示 Cal2.
         *      第二个字段为标准源的值， 单位 kpa
         *      第三个字段为通讯模块展示 PV 的值 单位 kpa
         */
        if (pointsCount != 3 && pointsCount != 2)
        {
            return false;
        }
        else if (pointIndex < 1 || pointIndex > 3)
        {
            return false;
        }
        // Point positions map to wire indices. With 2 points, point 1 becomes index 2 and point 2
        // becomes index 3; with 3 points the index is unchanged. For example, 2 points and point 2
        // send "W:OCRAM:3:<ref>:<cal>" for the manufacturer role.
        int index;
        if (pointsCount == 2)
        {
            if (pointIndex == 1)
                index = 2;
            else if (pointIndex == 2)
                index = 3;
            else
                return false;
        }
        else
        {
            index = pointIndex;
        }

        var cmd = new AsciiCommand(this.Address, $"W:{(role == CalibrationRole.Manufacturer ? "OCRAM" : "OFRAM")}:{index}:{ref_kPa:F5}:{cal_kPa:F5}", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
        // Success here means a normal response, not ResponsedDataIsOK as the other write commands
        // require.
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// 多点标定 - 单步 - 读取校准数据
    /// </summary>
    /// <param name="role"></param>
    /// <param name="pointsCount"></param>
    /// <param name="pointIndex"></param>
    /// <param name="ref_kPa"></param>
    /// <param name="cal_kPa"></param>
    /// <returns></returns>
    public bool ReadCalData(CalibrationRole role, int pointsCount, int pointIndex, out float ref_kPa, out float cal_kPa)
    {
        // Uses the same point-to-index mapping as WriteCalData, so a point written there is read
        // back from the same index.
        ref_kPa = cal_kPa = float.NaN;

        /*
         *      第一个字段为计数值只能为 2/3，二点校准使用 2；三点校准使用 3，其中 2 表示 Cal1，3 表示 Cal2.
         *      第二个字段为标准源的值， 单位 kpa
         *      第三个字段为通讯模块展示 PV 的值 单位 kpa
         */
        if (pointsCount != 3 && pointsCount != 2)
        {
            return false;
        }
        else if (pointIndex < 1 || pointIndex > 3)
        {
            return false;
        }

        int index;
        if (pointsCount == 2)
        {
            if (pointIndex == 1)
                index = 2;
            else if (pointIndex == 2)
                index = 3;
            else
                return false;
        }
        else
        {
            index = pointIndex;
        }

        var cmd = new AsciiCommand(this.Address, $"R:{(role == CalibrationRole.Manufacturer ? "OCRAM" : "OFRAM")}:{index}", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            string[] items = response.Data.Split(':');
            // The reply must have at least four fields; ref is field 1 and cal is field 2. With
            // fewer fields the method still returns true and both outputs stay NaN.
            if (items != null && items.Length >= 4)
            {
                try
                {
                    ref_kPa = float.Parse(items[1].Trim(), CultureInfo.InvariantCulture);
                    cal_kPa = float.Parse(items[2].Trim(), CultureInfo.InvariantCulture);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// 多量程 - 开启标定
    /// </summary>
    /// <returns></returns>
    public virtual bool CalStart_MultiRange(CalibrationRole role)
    {
        // Multi-range calibration opens with OMCCS for the manufacturer role and OMFCS for others,
        // in parallel with CalStart.
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, "W:OMCCS::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            var cmd = new AsciiCommand(this.Address, "W:OMFCS::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 多量程 - 终止标定
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public virtual bool CalAbort_MultiRange(CalibrationRole role)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, "W:OMCCNO::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            // The user role aborts with OMFCNO:0; the submit path sends OMFCOK:1: instead.
            var cmd = new AsciiCommand(this.Address, "W:OMFCNO:0", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 多量程 - 完成校准并令校准值立即起效
    /// </summary>
    /// <param name="role"></param>
    /// <returns></returns>
    public virtual bool CalSubmit_MultiRange(CalibrationRole role)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, "W:OMCCOK::", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            var cmd = new AsciiCommand(this.Address, "W:OMFCOK:1:", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    public virtual bool CalSubmitWithDatet_MultiRange(XVersion moduleSWVersion, CalibrationRole role, string date)
    {
        bool ok = false;
        // Short-circuits, so SetCalDate runs only when the feature supports dates. A failed date
        // write gives false after the submit has already succeeded.
        if (this.CalSubmit_MultiRange(role))
        {
            // 不支持写入日期时，无需处理日期
            if (this.Feature.CalDateSupportType == PressureModuleCalDateSupportType.None || this.SetCalDate(role, date))
                ok = true;
        }
        return ok;
    }

    public bool GetCalState_MultiRange(out bool manufacturer, out bool user, out int calPointCount)
    {
        manufacturer = user = false;
        calPointCount = 2;
        // Same parsing as GetCalState but for the multi-range command OMCALI, including the
        // unguarded int.Parse on the third field.
        var cmd = new AsciiCommand(this.Address, "R:OMCALI", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            string[] items = response.Data.Split(':');
            if (items != null && items.Length >= 3)
            {
                manufacturer = items[0].Trim() == "1";
                user = items[1].Trim() == "1";
                calPointCount = int.Parse(items[2].Trim());
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// 多量程 - 设置校准点数
    /// </summary>
    /// <param name="role"></param>
    /// <param name="calPointCount"></param>
    /// <returns></returns>
    public virtual bool SetCalPointsCount_MultiRange(CalibrationRole role, int calPointCount)
    {
        if (role == CalibrationRole.Manufacturer)
        {
            var cmd = new AsciiCommand(this.Address, $"W:OMCCSUM:{calPointCount}", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        else
        {
            var cmd = new AsciiCommand(this.Address, $"W:OMFCSUM:{calPointCount}", this.IsProxied) as ICommand;
            var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
            if (AsciiResponse.ResponsedDataIsOK(response))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取校准点数
    /// </summary>
    /// <param name="role"></param>
    /// <param name="calPointCount"></param>
    /// <returns></returns>
    public virtual bool GetCalPointsCount_MultiRange(CalibrationRole role, out int calPointCount)
    {
        calPointCount = 0;
        AsciiResponse response;
        if (role == CalibrationRole.Manufacturer)
        {
            // calPointCount is still 0 at this point, so the command sent is "R:OMCCSUM:0" (or
            // "R:OMFCSUM:0" for other roles).
            var cmd = new AsciiCommand(this.Address, $"R:OMCCSUM:{calPointCount}", this.IsProxied) as ICommand;
            response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
        }
        else
        {
            var cmd = new AsciiCommand(this.Address, $"R:OMFCSUM:{calPointCount}", this.IsProxied) as ICommand;
            response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
        }
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            string[] items = response.Data.Split(':');
            if (items != null && items.Length >= 1)
            {
                // Only field 0 is used; int.Parse throws to the caller if it is not an integer.
                calPointCount = int.Parse(items[0].Trim());
            }
            return true;
        }
        return false;
    }

    public virtual bool ReadCalData_MultiRange(CalibrationRole role, int pointsCount, int pointIndex, out float ref_kPa, out float cal_kPa)
    {
        ref_kPa = cal_kPa = float.NaN;
        // pointIndex goes on the wire as given, with none of the remapping that ReadCalData
        // applies. A reply needs at least four fields, read as in ReadCalData.
        var cmd = new AsciiCommand(this.Address, $"R:{(role == CalibrationRole.Manufacturer ? "OMCCRAM" : "OMFCRAM")}:{pointIndex}", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd) as AsciiResponse;
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            string[] items = response.Data.Split(':');
            if (items != null && items.Length >= 4)
            {
                try
                {
                    ref_kPa = float.Parse(items[1].Trim(), CultureInfo.InvariantCulture);
                    cal_kPa = float.Parse(items[2].Trim(), CultureInfo.InvariantCulture);
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sends pointIndex unchanged with both values at five decimals, and counts a normal response
    /// as success.
    /// </summary>
    public virtual bool WriteCalData_MultiRange(CalibrationRole role, int pointsCount, int pointIndex, float ref_kPa, float cal_kPa)
    {
        //g:omccram:1:1.0000:1.0013 - 消息
        var cmd = new AsciiCommand(this.Address, $"W:{(role == CalibrationRole.Manufacturer ? "OMCCRAM" : "OMFCRAM")}:{pointIndex}:{ref_kPa:F5}:{cal_kPa:F5}", this.IsProxied) as ICommand;
        var response = this.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
        if (AsciiResponse.ResponseDataIsNormalResponse(response))
        {
            return true;
        }
        else
            return false;
    }

    public static bool TryParseFimwareVersion(string overCommandRespStr, out XVersion version)
    {
        version = XVersion.Default;
        // The reply must contain this header. The version is the text after it, cut at the first
        // CR, LF or NUL, with colons turned into dots. For example, "x:F:OVER:1:2\r\n" gives
        // "1.2".
        string header = ":F:OVER:";
        if (string.IsNullOrEmpty(overCommandRespStr))
            return false;

        // Trailing line ends and NULs are trimmed first; the loop below also stops at any embedded
        // ones.
        overCommandRespStr = overCommandRespStr.TrimEnd('\n', '\r', '\0');
        int index = overCommandRespStr.IndexOf(header);
        if (index < 0)
            return false;

        overCommandRespStr = overCommandRespStr.Substring(index + header.Length);
        var sb = new StringBuilder();
        foreach (char c in overCommandRespStr)
        {
            if (c == '\r' || c == '\n' || c == '\0')
                break;
            sb.Append(c);
        }
        overCommandRespStr = sb.ToString();
        if (overCommandRespStr.Contains(':'))
            overCommandRespStr = overCommandRespStr.Replace(':', '.');
        version = new XVersion(overCommandRespStr);
        return true;
    }

    public static bool IsNullOrEmpty(TelveriaPressureModuleCommands commands)
    {
        // Uses == against the Empty sentinel, so only that object or null counts as empty.
        if (commands == null || commands == Empty)
            return true;
        return false;
    }

    public static bool SetCommClientBaudRate(IDispatcher? dispacther, int baudRate)
    {
        XC.XSerialClient? serialClient = null;

        // Only the local serial port speed changes, and only for the two ASCII dispatcher types.
        // Any other dispatcher, or a non-serial client, returns false.
        if (dispacther is AsciiDispatcher ascDisp)
        {
            serialClient = ascDisp?.Client as XC.XSerialClient;
        }
        else if (dispacther is AsyncAsciiDispatcher asyAscDisp)
        {
            // The async dispatcher has its received data cleared before the speed changes.
            asyAscDisp?.ClearReceived();
            serialClient = asyAscDisp?.Client as XC.XSerialClient;
        }

        // Both the wrapper and its inner port must exist before BaudRate is set.
        if (serialClient != null && serialClient.Client != null)
        {
            serialClient.Client.BaudRate = baudRate;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 现在组态中无法设置4800，暂时也不能读到4800，因为产品实现上的差异，导致的
    /// </summary>
    public static readonly int[] BaudRates = [4800, 38400, 9600, 19200];

    public static bool ChangeBaudRate(TelveriaPressureModelCategory category, PMCommParams commParams, int baudrate)
    {
        // The order is fixed: the module is told the new rate while the port still runs at the old
        // one, the port then switches, and a version read at the new rate confirms the change. If
        // that check fails, the port stays at the new rate.
        if (TelveriaPressureModuleCommands.SetBaudRate(category, commParams, baudrate))
        {
            // The result of the port switch is not checked; the version read that follows decides
            // the outcome.
            TelveriaPressureModuleCommands.SetCommClientBaudRate(commParams.Dispatcher, baudrate);
            if (TelveriaPressureModuleCommands.GetFirmwareVersion(commParams, out string modVersionStr))
            {
                return true;
            }
            else
            {
                LogHelper.Info($"GetFirmwareVersion = False, baudrate = {baudrate}");
            }
        }
        else
        {
            LogHelper.Info($"SetBaudRate = False, baudrate = {baudrate}");
        }
        return false;
    }

    public static int MatchBaudRate(PMCommParams commParams, out string versionStr)
    {
        // Probes each entry of BaudRates in array order, so a module at 9600 answers on the third
        // entry. Each rate gets up to three version reads. On total failure 0 is returned and the
        // port is left at the last rate tried, 19200.
        for (int i = 0; i < BaudRates.Length; i++)
        {
            TelveriaPressureModuleCommands.SetCommClientBaudRate(commParams.Dispatcher, BaudRates[i]);
            for (int j = 0; j < 3; j++)
            {
                if (TelveriaPressureModuleCommands.GetFirmwareVersion(commParams, out versionStr))
                {
                    return BaudRates[i];
                }
            }
        }
        versionStr = string.Empty;
        return 0;
    }

    public static bool StartBurstReading(PMCommParams commParams)
    {
        // OCONT:1 starts continuous reading and OCONT:0 stops it. Both use a 1000 ms policy and
        // log the raw response, or "null".
        var cmd = new AsciiCommand(commParams.Address, "W:OCONT:1", commParams.IsProxied) as ICommand;
        var response = commParams.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
        LogHelper.Info($"StartBurstReading resp: {(response != null ? response.Response : "null")}");
        if (AsciiResponse.ResponsedDataIsOK(response))
        {
            return true;
        }
        return false;
    }

    public static bool StopBurstReading(PMCommParams commParams)
    {
        var cmd = new AsciiCommand(commParams.Address, "W:OCONT:0", commParams.IsProxied) as ICommand;
        var response = commParams.Dispatcher.Execute(cmd, new AsciiPolicy(1000)) as AsciiResponse;
        LogHelper.Info($"StopBurstReading resp: {(response != null ? response.Response : "null")}");
        if (AsciiResponse.ResponsedDataIsOK(response))
        {
            return true;
        }
        return false;
    }

    public static bool GetFirmwareVersion(PMCommParams commParams, out string value)
    {
        value = string.Empty;
        try
        {
            // Same query as the instance GetFirmwareVersion, but any exception, such as one from a
            // null dispatcher, becomes false. This lets baud-rate probing keep going.
            var cmd = new AsciiCommand(commParams.Address, "R:OVER::", commParams.IsProxied) as ICommand;
            var response = commParams.Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
            if (!AsciiResponse.IsNullOrNotNormalResponse(response))
            {
                value = response.Data;
                if (value != null && value.Contains(':'))
                    value = value.Replace(':', '.');
                return true;
            }
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// 获取到模块的SW版本
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public bool GetFirmwareVersion(out XVersion v)
    {
        if (GetFirmwareVersion(this.CommParams, out string str))
        {
            // The parse result is not checked, so the method returns true after any successful
            // read, and v is XVersion.Default when no header is found.
            TryParseFimwareVersion(str, out v);
            return true;
        }
        else
        {
            v = new XVersion();
            return false;
        }
    }

    /// <summary>
    /// 获取查好模块的HW版本
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public bool GetHardwareVersion(out XVersion v)
    {
        // Sends no command; it always returns false with an empty version.
        v = new XVersion();
        return false;
    }

    public bool Zero(double referenceValue)
    {
        // Delegates to the parameterless Zero, so the result is the same OZERO exchange.
        return this.Zero();
    }

    public bool GetMultiRangesCount(out int count)
    {
        count = 0;
        // The whole data string must parse as an integer, so data with a trailing ':' returns
        // false.
        AsciiCommand cmd = new(Address, "R:OMRSUM", IsProxied);
        var response = Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            return false;
        }
        if (string.IsNullOrEmpty(response.Data))
        {
            return false;
        }
        if (!int.TryParse(response.Data, out count))
        {
            return false;
        }

        return true;
    }

    public bool GetMultiRangeInfo(int rangeIndex, out double lrv, out double urv, out PressureUnit unit, out PressureType type, out byte accuracy_byte)
    {
        lrv = urv = double.NaN;
        unit = null;
        accuracy_byte = 0;
        type = PressureType.Unknown;

        // The caller's zero-based index is sent one-based, so range 0 reads "R:RANGE:1".
        AsciiCommand cmd = new(Address, $"R:RANGE:{rangeIndex + 1}", IsProxied);
        var response = Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;

        if (AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            return false;
        }

        if (string.IsNullOrEmpty(response.Data))
        {
            return false;
        }

        string[] items = response.Data.Split(':');

        // At least six fields are needed. Field 0 is not read; 1 is lower, 2 upper, 3 unit name, 4
        // type and 5 the accuracy byte.
        if (items.Length < 6)
        {
            return false;
        }

        if (!double.TryParse(items[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out lrv))
        {
            return false;
        }

        if (!double.TryParse(items[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out urv))
        {
            return false;
        }

        // Unlike GetRange, an unknown unit name fails the whole read instead of falling back to
        // kPa. Out values parsed before a failing field keep their parsed values.
        if (TelveriaPressureModuleUnitMap.GetUnitByCommandsPUnitName(items[3]) is not PressureUnit pUnit)
        {
            return false; 
        }

        unit = pUnit;

        type = PressureTypeConverter.Convert(items[4].Trim());

        // The accuracy field must be a plain integer from 0 to 255; anything else returns false.
        if (!byte.TryParse(items[5], out byte accuracy))
        {
            return false;
        }

        accuracy_byte = accuracy;

        return true;
    }

    public bool GetMultiRangeInfo(int rangeIndex, out double lrv, out double urv, out PressureUnit unit, out PressureType type, out double accuracyFS)
    {
        accuracyFS = double.NaN;
        bool ok = this.GetMultiRangeInfo(rangeIndex, out lrv, out urv, out unit, out type, out byte accuracy_byte);
        if (ok)
        {
            accuracyFS = TelveriaPressureModuleAccuracy.AnalyzeAccuracy(accuracy_byte);
            // A byte that decodes to NaN makes the read fail here, though range, unit and type
            // stay filled.
            if (double.IsNaN(accuracyFS))
            {
                return false;
            }
        }
        return ok;
    }

    public bool GetMultiRangeAccuracy(int rangeIndex, out string accuracy_string)
    {
        accuracy_string = string.Empty;
        // Uses the same one-based numbering as GetMultiRangeInfo, but takes the accuracy text from
        // field 1, whereas GetAccuracy uses field 0.
        AsciiCommand cmd = new(Address, $"R:OMACCY:{rangeIndex + 1}", IsProxied);
        var response = Dispatcher.Execute(cmd, new AsciiPolicy(500)) as AsciiResponse;
        if (AsciiResponse.IsNullOrNotNormalResponse(response))
        {
            return false;
        }
        if (string.IsNullOrEmpty(response.Data))
        {
            return false;
        }
        string[] items = response.Data.Split(':');
        if (items == null || items.Length < 2)
        {
            return false;
        }
        if (string.IsNullOrEmpty(items[1]))
        {
            return false;
        }
        accuracy_string = items[1];
        return true;
    }
}
