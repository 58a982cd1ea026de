// The one compat file, linked into every project: members that .NET Core has and net48 lacks,
// as C# 14 extension members and extension methods, so the project's files stand as written.
using System.Collections.Concurrent;

internal static class Net48Compat
{
    // 002 SCPI
    public static bool StartsWith(this string s, char c) => s.Length > 0 && s[0] == c;
    public static bool EndsWith(this string s, char c) => s.Length > 0 && s[s.Length - 1] == c;
    public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> d, TKey key, TValue value)
    {
        if (d.ContainsKey(key)) return false;
        d.Add(key, value);
        return true;
    }
    public static bool TryPop<T>(this Stack<T> s, out T result)
    {
        bool ok = s.Count > 0;
        result = ok ? s.Pop() : default!;
        return ok;
    }
    extension(Enum)
    {
        public static TEnum[] GetValues<TEnum>() where TEnum : struct, Enum => (TEnum[])Enum.GetValues(typeof(TEnum));
        public static bool IsDefined<TEnum>(TEnum value) where TEnum : struct, Enum => Enum.IsDefined(typeof(TEnum), value);
    }
    // 008 TelveriaPressureModule, 019 CommonMethod, 023 SCPICommonCommand
    extension(Convert)
    {
        public static string ToHexString(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "");
        public static byte[] FromHexString(string s) => s.Length % 2 != 0 ? throw new FormatException()
            : Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
    }
    extension(File)
    {
        public static FileStream Open(string path, System.IO.FileStreamOptions o)
            => new FileStream(path, o.Mode, o.Access, o.Share, 4096, o.Options);
    }
    // 008/009 (sample times, offline detection, accuracy text, auto-range endpoints)
    extension(Environment)
    {
        public static long TickCount64 => System.Diagnostics.Stopwatch.GetTimestamp() / (System.Diagnostics.Stopwatch.Frequency / 1000);
    }
    public static string[] Split(this string s, string separator) => s.Split(new[] { separator }, StringSplitOptions.None);
    public static string[] Split(this string s, string separator, StringSplitOptions options) => s.Split(new[] { separator }, options);
    public static string[] Split(this string s, char separator, StringSplitOptions options) => s.Split(new[] { separator }, options);
    extension(string)
    {
        public static string Join<T>(char separator, IEnumerable<T> values) => string.Join(separator.ToString(), values);
    }
    public static T Min<T>(this IEnumerable<T> source, IComparer<T> comparer)
    {
        using var e = source.GetEnumerator();
        if (!e.MoveNext()) throw new InvalidOperationException("Sequence contains no elements");
        T min = e.Current;
        while (e.MoveNext())
            if (comparer.Compare(e.Current, min) < 0) min = e.Current;
        return min;
    }
    // 013 ControlBoardFeature, PressureStatisticalDataMgr
    extension(Enum)
    {
        public static TEnum Parse<TEnum>(string value, bool ignoreCase = false) where TEnum : struct, Enum => (TEnum)Enum.Parse(typeof(TEnum), value, ignoreCase);
    }
    public static void Clear<T>(this ConcurrentQueue<T> queue)
    {
        while (queue.TryDequeue(out _)) { }
    }
    // 023 SCPICommonCommand
    public static System.Text.StringBuilder AppendJoin<T>(this System.Text.StringBuilder sb, string separator, IEnumerable<T> values)
        => sb.Append(string.Join(separator, values));
#if SYSTEM_MEMORY
    // Projects that reference System.Memory define SYSTEM_MEMORY (007).
    public static int Send(this System.Net.Sockets.UdpClient c, ReadOnlySpan<byte> datagram, System.Net.IPEndPoint ep)
        => c.Send(datagram.ToArray(), datagram.Length, ep);
#endif
}

namespace System.IO
{
    // 019 CommonMethod: the options File.Open takes on .NET 6+.
    internal sealed class FileStreamOptions
    {
        public FileMode Mode { get; set; }
        public FileAccess Access { get; set; } = FileAccess.Read;
        public FileShare Share { get; set; } = FileShare.Read;
        public FileOptions Options { get; set; }
    }
}
