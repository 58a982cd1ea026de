/*
 * Turns the parameter text of a request into a comma-split array, keeping the original text for
 * error messages.
 */
namespace Obdalio.Protocols.Scpi
{
    /// <summary>
    /// 请求命令参数值解析后生成的对象信息
    /// </summary>
    public class RequestParameterInfo
    {
        /// <summary>
        /// 参数文本根据逗号进行拆分的数组
        /// </summary>
        public string[] Params
        {
            get;
            private set;
        }
        /// <summary>
        /// 原始参数文本
        /// </summary>
        public string OriginParameter
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="originParameter">原始参数文本</param>
        /// <param name="parameters">已拆分过的参数值数组</param>
        public RequestParameterInfo(string originParameter, string[] parameters)
        {
            OriginParameter = originParameter;
            Params = parameters;
        }

        /// <summary>
        /// A shared instance with no parameters; every caller that uses it gets the same empty
        /// array.
        /// </summary>
        public static readonly RequestParameterInfo Empty = new RequestParameterInfo(string.Empty, new string[0]);

        /// <summary>
        /// 解析命令参数
        /// </summary>
        /// <param name="parameterText">请求命令中的参数文本</param>
        public static RequestParameterInfo Parse(string parameterText)
        {
            // Each piece loses surrounding spaces and single or double quotes, so "'CH1', 2
            // ,\"x\"" gives CH1, 2 and x. Empty text still yields one empty element.
            var ps = parameterText.Split(',');
            var length = ps.Length;
            for (int i = 0; i < length; i++)
            {
                ps[i] = ps[i].Trim('\'', ' ', '"');
            }
            return new RequestParameterInfo(parameterText, ps);
        }
    }
}
