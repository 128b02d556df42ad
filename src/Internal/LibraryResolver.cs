using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GstBase.Internal
{
	/// <summary>
	/// Loads the native base library for every DllImport("GstBase"), registered when the module
	/// is loaded.
	/// </summary>
	internal static class LibraryResolver
	{
		[ModuleInitializer]
		internal static void Register()
		{
			NativeLibrary.SetDllImportResolver(typeof(LibraryResolver).Assembly, (name, assembly, path) =>
				name == "GstBase" ? NativeLibrary.Load("libgstbase-1.0.so.0") : IntPtr.Zero);
		}
	}
}
