/*
 * Holds one registered command: its header pattern and the handler that runs it. The constructor
 * trims the given text and keeps only the part before the first space, so "WAV:SOUR <ch>" is
 * stored as "WAV:SOUR". The handler may be null.
 */
namespace Obdalio.Protocols.Scpi.Command
{
    /// <summary>
    /// SCPI单个命令类
    /// <para>负责管理多级节点的命令，命令不带问号与数字后缀，</para>
    /// <para>例如：WAVEFORM, WAVEFORM:SOURCE, WAVEFORM:SOURCE:ED</para>
    /// </summary>
    public class SCPICommand 
    {
        #region Properties
        /// <summary>
        /// 命令格式，无前缀后缀，（例如：WAVEFORM:SOURCE:ED）
        /// </summary>
        public string HeaderFormat { get; private set; }
        /// <summary>
        /// 命令执行处理
        /// </summary>
        public OnCommandExecuteHandler? ExecuteHandle
        {
            get => _ExecuteHandle;
            private set => _ExecuteHandle = value;
        }
        private OnCommandExecuteHandler? _ExecuteHandle = null;
        #endregion

        #region Public Function
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="headerFormat">
        /// 命令格式，无前缀后缀，不带':'起始符，（例如：“AVEFORM:SOURCE:MD”）</param>
        /// <param name="execute">命令执行处理</param>
        public SCPICommand(string headerFormat, OnCommandExecuteHandler? execute)
        {
            // Trimming first stops a leading space from making IndexOf return 0, which would store
            // an empty header.
            headerFormat = headerFormat.Trim();
            int pos = headerFormat.IndexOf(' ');
            HeaderFormat = (pos != -1) ? headerFormat.Substring(0, pos) : headerFormat;
            ExecuteHandle = execute;
        }
        #endregion
    }
}
