/*
 * Decodes a board status packet into pressure, valve and pump readings plus a variable-length list
 * of float values, and feeds those values into a time-stamped sample store shared by every
 * instance. Parse reads a fixed 38-byte header from startIndex and stamps the local receive time.
 * Only when the trailing count matches the remaining bytes does it replace DataInfo and append
 * samples. ValueSamples and Clear read and empty the same static store, so clearing through one
 * instance clears it for all.
 */
using IXVOTRA.BLL.Controller.Board;
using System;
using System.Collections.Generic;
using Obdalio.DotNetEx;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    /// <summary>
    /// 状态数据包含数据
    /// </summary>
    public class ControlDataInfosLiveData
    {
        private float _PML;

        private float _PMH;

        private float _Pin;

        private byte _SwitchValve;

        private float _VinL;

        private float _VoutL;

        private float _VinH;

        private float _VoutH;

        private float _pumpSourceOutput;
        private float _pumpSpeed;

        /// <summary>
        /// Parse clears and refills this list in place and never reassigns it, so a caller holding
        /// the list sees it change.
        /// </summary>
        private List<float> _DataInfo = new List<float>();

        private byte _DataCount;

        private string _ReceivedTime;
        /// <summary>
        /// 中压力值kPa
        /// </summary>
        public float PML
        {
            get { return _PML; }
            private set { _PML = value; }
        }
        /// <summary>
        /// 高压力值kPa
        /// </summary>
        public float PMH
        {
            get { return _PMH; }
            private set { _PMH = value; }
        }
        /// <summary>
        /// 进口压力
        /// </summary>
        public float Pin
        {
            get { return _Pin; }
            private set { _Pin = value; }
        }
        /// <summary>
        /// 组合阀开度(百分比）
        /// </summary>
        public byte SwitchValve
        {
            get { return _SwitchValve; }
            private set { _SwitchValve = value; }
        }
        /// <summary>
        /// 中量程变送器出口压力
        /// </summary>
        public float VinL
        {
            get { return _VinL; }
            private set { _VinL = value; }
        }
        /// <summary>
        /// 中小量程变送器入口压力
        /// </summary>
        public float VoutL
        {
            get { return _VoutL; }
            private set { _VoutL = value; }
        }
        /// <summary>
        /// 中高量程变送器出口压力
        /// </summary>
        public float VinH
        {
            get { return _VinH; }
            private set { _VinH = value; }
        }
        /// <summary>
        /// 中大量程变送器入口压力
        /// </summary>
        public float VoutH
        {
            get { return _VoutH; }
            private set { _VoutH = value; }
        }
        /// <summary>
        /// 动力源输出压力
        /// </summary>
        public float PumpSourceOutput
        {
            get { return _pumpSourceOutput; }
            private set { _pumpSourceOutput = value; }
        }
        public float PumpSpeed
        {
            get
            {
                return _pumpSpeed;
            }
            private set { _pumpSpeed = value; }
        }

        public byte DataCount
        {
            get { return _DataCount; }
            private set { _DataCount = value; }
        }

        public string ReceivedTime
        {
            get { return _ReceivedTime; }
            private set { _ReceivedTime = value; }
        }

        public List<float> DataInfo
        {
            get { return _DataInfo; }
            private set { _DataInfo = value; }
        }

        /// <summary>
        /// Static, so samples from every parsed instance accumulate in one store.
        /// </summary>
        private static ValueSampleMgr _ValueSamples = new ValueSampleMgr(60000);
        public List<ValueSample> ValueSamples
        {
            get
            {
                return _ValueSamples.GetSamples();
            }
        }

        /// <summary>
        /// Clears only the shared sample store; the parsed fields and DataInfo keep their values.
        /// </summary>
        public void Clear()
        {
            _ValueSamples.ClearSample();
        }

        public static void Parse(ControlDataInfosLiveData liveData, byte[] block, int startIndex)
        {
            if (liveData != null)
            {
                // Fields are read strictly in packet order, advancing startIndex by 4 per float
                // and 1 per byte. The single-byte SwitchValve sits between Pin and VinL, so the
                // header is 3×4 + 1 + 6×4 + 1 = 38 bytes.
                liveData.PML = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;
                liveData.PMH = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;
                liveData.Pin = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;
                liveData.SwitchValve = block[startIndex];
                startIndex++;
                liveData.VinL = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;
                liveData.VoutL = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;
                liveData.VinH = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;
                liveData.VoutH = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;

                liveData.PumpSourceOutput = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;
                liveData.PumpSpeed = XBitConverter.ToSingle(block, startIndex, false);
                startIndex += 4;

                // The count of trailing floats is a single byte, so it is at most 255.
                liveData.DataCount = block[startIndex];
                startIndex++;

                // Stamped with local wall-clock time on every parse, even when the value list
                // below is skipped.
                liveData.ReceivedTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

                // The list is taken only when the count matches the remaining bytes exactly; for
                // example, DataCount 3 needs exactly 12 bytes after the count. On a mismatch,
                // DataInfo and the samples keep their previous contents, while the header fields
                // are already updated.
                if (liveData.DataCount * 4 == block.Length - startIndex)
                {
                    long now = Environment.TickCount64;
                    int valueCount = (block.Length - startIndex) / 4;
                    liveData.DataCount = (byte)valueCount;
                    liveData.DataInfo.Clear();
                    // Walks the values from last to first, so DataInfo holds them reversed. Value
                    // i gets the tick now - 6i in TickCount64 milliseconds, so the first value in
                    // the block gets now and samples are added oldest first. With 3 values, the
                    // ticks are now-12, now-6, now.
                    for (int i = valueCount - 1; i >= 0; --i)
                    {
                        float value = XBitConverter.ToSingle(block, startIndex + i * 4, false);
                        liveData.DataInfo.Add(value);
                        _ValueSamples.AddSample(new ValueSample() { Tick = now - (i * 6), SampleValue = value });
                    }
                }
            }
        }
    }
}
