// The one compat file, linked into every project: members that .NET Core has and net48 lacks,
// as C# 14 extension members and extension methods, so the project's files stand as written.
using System.Collections.Concurrent;

internal static class Net48Compat
{
}
