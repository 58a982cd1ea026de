/*
 * Converts module accuracy data into TAccuracy objects. Byte codes map to %FS fractions and back.
 * Text is parsed top-down: first as the IS form or as ';'-separated segments, then each part as
 * '+'-joined terms, then each term as %FS, %RD or a number with a pressure unit. Every parser
 * first sets its out value to a TTextualAccuracy of its input, so a caller that ignores a false
 * result still holds the raw text. Percent values are stored divided by 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Business.Pressure;
using Obdalio.Core;

namespace Obdalio.Business.PressureModule
{
    public static class TelveriaPressureModuleAccuracy
    {
        /// <summary>
        /// Marks the two-part IS form, which has a %RD value before it and a range percentage after
        /// it.
        /// </summary>
        const string ISSplitStr = "% IS-";

        /// <summary>
        /// Codes 1 to 6 are fixed fractions of full scale, and 101 to 255 encode (code - 100) *
        /// 0.0001, e.g. 125 gives 0.0025. Any other code, including 0 and 7 to 100, returns NaN.
        /// </summary>
        public static double AnalyzeAccuracy(byte accuracy_int)
        {
            double accuracy_fs = double.NaN;
            if (accuracy_int == 1)
                accuracy_fs = 0.002;
            else if (accuracy_int == 2)
                accuracy_fs = 0.001;
            else if (accuracy_int == 3)
                accuracy_fs = 0.0005;
            else if (accuracy_int == 4)
                accuracy_fs = 0.0002;
            else if (accuracy_int == 5)
                accuracy_fs = 0.00025;
            else if (accuracy_int == 6)
                accuracy_fs = 0.00008;
            else if (accuracy_int > 100 && accuracy_int <= 255)
            {
                accuracy_fs = ((double)accuracy_int - 100.0) / 100.0 * 0.01;
            }

            return accuracy_fs;
        }

        /// <summary>
        /// The code of an accuracy, inverse of AnalyzeAccuracy(byte): a single %FS value gets its fixed
        /// code 1 to 6, else 100 + fs / 0.0001 when that is a whole number from 101 to 255; anything
        /// else is 100 (the module keeps the accuracy as text).
        /// </summary>
        public static byte AnalyzeAccuracyInteger(TAccuracy accuracy)
        {
            if (accuracy is TSingleAccuracy single && single.Category == AccuracyCategory.FS)
            {
                // The fixed codes are tried first, so a value that also fits the stepped form
                // returns the fixed code: 0.001 returns 2 rather than 110.
                for (byte code = 1; code <= 6; code++)
                {
                    if (Math.Abs(AnalyzeAccuracy(code) - single.Value) < 1e-9)
                        return code;
                }
                // Rounding to 6 places absorbs binary error: 0.0015 / 0.0001 may come out just
                // under 15 and still yields code 115. Steps 1 to 155 cover codes 101 to 255.
                double steps = Math.Round(single.Value / 0.0001, 6);
                if (steps >= 1 && steps <= 155 && steps == Math.Floor(steps))
                    return (byte)(100 + steps);
            }
            return 100;
        }

        /// <summary>
        /// The trimmed text must not be empty, and a null string throws at Trim. On failure the out
        /// value keeps the untrimmed text.
        /// </summary>
        public static bool AnalyzeAccuracy(string accuracy_string, int decimals, out TAccuracy accuracy)
        {
            accuracy = new TTextualAccuracy(accuracy_string);
            accuracy_string = accuracy_string.Trim();
            if (string.IsNullOrEmpty(accuracy_string))
            {
                return false;
            }
            else
            {
                if (!AnalyzeAccuracy_Segment(accuracy_string, decimals, out var accuracy_tmp))
                {
                    return false;
                }
                else
                {
                    accuracy = accuracy_tmp;
                    return true;
                }
            }
        }

        static bool AnalyzeAccuracy_Segment(string accuracy_string, int decimals, out TAccuracy accuracy)
        {
            accuracy = new TTextualAccuracy(accuracy_string);
            // The IS marker is checked before ';', so text containing both goes through the IS
            // parser.
            if (accuracy_string.Contains(TelveriaPressureModuleAccuracy.ISSplitStr))
            {
                return AnalyzeAccuracy_Segment_IS(accuracy_string, decimals, out accuracy);
            }
            else
            {
                var segs = accuracy_string.Split(';');
                if (segs.Length < 1)
                {
                    return false;
                }
                else
                {
                    // A single segment, meaning text with no ';', is parsed whole as a compound
                    // accuracy.
                    if (segs.Length == 1)
                    {
                        if (!AnalyzeAccuracy_Compound(accuracy_string, decimals, out var accuracy_tmp))
                        {
                            return false;
                        }
                        else
                        {
                            accuracy = accuracy_tmp;
                            return true;
                        }
                    }
                    else
                    {
                        // Each segment has the form 'a~b% terms'. The number between '~' and the
                        // first '% ' becomes the key as a fraction, and the rest is parsed as a
                        // compound accuracy. For '0~50% 0.05%FS;50~100% 0.02%FS' the keys are 0.5
                        // and 1.0. Any malformed segment fails the whole string, and a repeated
                        // key keeps the later accuracy.
                        var dic = new Dictionary<double, TAccuracy>();
                        foreach (var item in segs)
                        {
                            var start_index = item.IndexOf('~');
                            if (start_index < 0)
                                return false;
                            var lrv_index = start_index + 1;
                            // The first '% ' in the segment is used, so a '% ' before the '~'
                            // fails the check below.
                            var lrv_end = item.IndexOf("% ");
                            if (lrv_end <= lrv_index)
                            {
                                return false;
                            }
                            var lrv = item.Substring(lrv_index, lrv_end - lrv_index);
                            if (string.IsNullOrEmpty(lrv) || !double.TryParse(lrv, out var lrv_d))
                            {
                                return false;
                            }
                            else
                            {
                                lrv_d = lrv_d / 100;
                            }

                            var acc_start = lrv_end + 2;
                            if (item.Length <= acc_start)
                            {
                                return false;
                            }
                            else
                            {
                                var acc_str = item.Substring(acc_start, item.Length - acc_start);
                                if (!AnalyzeAccuracy_Compound(acc_str, decimals, out var acc_tmp))
                                {
                                    return false;
                                }
                                else
                                {
                                    dic[lrv_d] = acc_tmp;
                                }
                            }
                        }

                        accuracy = new TSegmentAccuracy(dic, accuracy_string);

                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Text 'b% IS-r' gives a %RD term of b at key 1 and a %FS term of b * r / 100 percent at
        /// key r / 100, rounded to decimals. That %FS value equals the error the %RD term gives at
        /// that point of the range. For example, '0.05% IS-30' gives 0.015%FS at 0.3 and 0.05%RD at
        /// 1. Parts after the second are ignored.
        /// </summary>
        static bool AnalyzeAccuracy_Segment_IS(string accuracy_string, int decimals, out TAccuracy accuracy)
        {
            accuracy = new TTextualAccuracy(accuracy_string);
            var segs = accuracy_string.Split(TelveriaPressureModuleAccuracy.ISSplitStr);
            if (segs.Length < 2)
            {
                return false;
            }
            else
            {
                if (string.IsNullOrEmpty(segs[0]) || !double.TryParse(segs[0], out var b))
                {
                    return false;
                }
                else
                {
                    if (string.IsNullOrEmpty(segs[1]) || !double.TryParse(segs[1], out var r))
                    {
                        return false;
                    }
                    else
                    {
                        r = r / 100;
                        var fs = b * r;
                        fs = Math.Round(fs, decimals);
                        var dic = new Dictionary<double, TAccuracy>();
                        dic[r] = new TSingleAccuracy(AccuracyCategory.FS, fs / 100, decimals, string.Empty, $"{fs}%FS");
                        dic[1] = new TSingleAccuracy(AccuracyCategory.RD, b / 100, decimals, string.Empty, $"{b}%RD");

                        accuracy = new TSegmentAccuracy(dic, accuracy_string);
                        return true;
                    }
                }
            }
        }

        /// <summary>
        /// Terms joined by '+' become one TCompoundAccuracy; '0.01%FS+0.02%RD' holds two single
        /// accuracies. A single term is returned as itself, and any failing term fails the whole
        /// text.
        /// </summary>
        static bool AnalyzeAccuracy_Compound(string accuracy_string, int decimals, out TAccuracy accuracy)
        {
            accuracy = new TTextualAccuracy(accuracy_string);
            var segs = accuracy_string.Split('+');
            if (segs.Length < 1)
            {
                return false;
            }
            else
            {
                if (segs.Length == 1)
                {
                    if (!AnalyzeAccuracy_Core(accuracy_string, decimals, out var accuracy_tmp))
                    {
                        return false;
                    }
                    else
                    {

                        accuracy = accuracy_tmp;
                        return true;
                    }
                }
                else
                {
                    var acc_list = new List<TAccuracy>();
                    foreach (var item in segs)
                    {
                        if (!AnalyzeAccuracy_Core(item, decimals, out var accuracy_item))
                        {
                            return false;
                        }
                        else
                        {
                            acc_list.Add(accuracy_item);
                        }
                    }

                    accuracy = new TCompoundAccuracy(acc_list.ToArray(), accuracy_string);
                    return true;
                }
            }
        }

        /// <summary>
        /// The suffix decides the kind: '%FS' and '%RD' values are divided by 100, so '0.05%FS'
        /// becomes 0.0005. Otherwise the text from the first ASCII letter onward is the unit name,
        /// which must map to a PressureUnit. The number before it is kept unscaled and paired with
        /// that unit's name.
        /// </summary>
        static bool AnalyzeAccuracy_Core(string accuracy_string, int decimals, out TAccuracy accuracy)
        {
            accuracy = new TTextualAccuracy(accuracy_string);
            accuracy_string = accuracy_string.Trim();
            if (string.IsNullOrEmpty(accuracy_string))
            {
                return false;
            }
            else
            {
                if (accuracy_string.EndsWith("%FS"))
                {
                    var pa_str = accuracy_string.Replace("%FS", string.Empty);
                    if (!double.TryParse(pa_str, out var v))
                    {
                        return false;
                    }
                    else
                    {
                        accuracy = new TSingleAccuracy(AccuracyCategory.FS, v / 100, decimals, string.Empty, accuracy_string);
                    }
                }
                else if (accuracy_string.EndsWith("%RD"))
                {
                    var pa_str = accuracy_string.Replace("%RD", string.Empty);
                    if (!double.TryParse(pa_str, out var v))
                    {
                        return false;
                    }
                    else
                    {
                        accuracy = new TSingleAccuracy(AccuracyCategory.RD, v / 100, decimals, string.Empty, accuracy_string);
                    }
                }
                else
                {
                    var pUnit_str = string.Empty;
                    for (int i = 0; i < accuracy_string.Length; i++)
                    {
                        if ((accuracy_string[i] >= 'A' && accuracy_string[i] <= 'Z') || (accuracy_string[i] >= 'a' && accuracy_string[i] <= 'z'))
                        {
                            pUnit_str = accuracy_string.Substring(i, accuracy_string.Length - i);
                            break;
                        }
                    }

                    if (!(TelveriaPressureModuleUnitMap.GetUnitByCommandsPUnitName(pUnit_str) is PressureUnit pUnit))
                    {
                        return false;
                    }
                    else
                    {
                        if (!double.TryParse(accuracy_string.Replace(pUnit_str, string.Empty), out var v))
                        {
                            return false;
                        }
                        else
                        {
                            accuracy = new TSingleAccuracy(AccuracyCategory.AbsoluteValue, v, decimals, pUnit.Name, accuracy_string);
                        }
                    }
                }
            }
            return true;
        }
    }
}
