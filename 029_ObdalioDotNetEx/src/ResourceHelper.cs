/*
 * Opens resources embedded in an assembly by joining the assembly's simple name, the folder when
 * one is given, and the file name with dots, so name "Lib", folder "Data" and "abc.txt" give
 * "Lib.Data.abc.txt". ReadResourceAsString reads that stream as text and returns an empty string
 * when no resource has that name.
 */
using System;
using System.IO;
using System.Reflection;

namespace Obdalio.DotNetEx;

public static class ResourceHelper
{
	/// <summary>
	/// 读取资源文件
	/// </summary>
	/// <param name="assembly">资源所在程序集</param>
	/// <param name="folder">资源所在目录，传null表示资源的根目录</param>
	/// <param name="fileName">资源文件名，如abc.txt</param>
	/// <returns>读取到资源对应的数据流</returns>
	public static Stream ReadResource(Assembly assembly, string folder, string fileName)
	{
		String resourceName;
		String name = assembly.GetName().Name;
		if (!String.IsNullOrEmpty(folder))
		{
			resourceName = name + "." + folder + "." + fileName;
		}
		else
		{
			resourceName = name + "." + fileName;
		}
		return assembly.GetManifestResourceStream(resourceName);
	}

	public static string ReadResourceAsString(Assembly assembly, string folder, string fileName)
	{
		using var stream = ReadResource(assembly, folder, fileName);
		if (stream == null)
		{
			return string.Empty;
		}
		using StreamReader reader = new StreamReader(stream);
		return reader.ReadToEnd();
	}

}
