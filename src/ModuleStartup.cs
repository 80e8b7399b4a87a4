/*
 * The module's start-up details that Module1's load and unload sequence uses, and the assembly
 * resolver that NxCloudStorageCreate adds before it builds a connector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
	internal static class Progress
	{
		internal enum State
		{
			NotStarted,
			Started,
			Completed
		}
	}

	/// <summary>
	/// Lives on the stack of the start; its 4 bytes are the slot of the current load-failure
	/// message.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 4)]
	[NativeCppClass]
	internal struct LanguageSupport
	{
	}

	/// <summary>
	/// Marks the module against which ResolveMethodPointer resolves method tokens.
	/// </summary>
	internal static class ThisModule
	{
	}

	internal class ModuleLoadException : Exception
	{
		internal ModuleLoadException(string message) : base(message)
		{
		}

		internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// A load failure whose cleanup failed too: the first failure is the inner exception, the
	/// cleanup failure the nested one.
	/// </summary>
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
		{
			NestedException = nestedException;
		}

		internal Exception NestedException { get; }
	}

	/// <summary>
	/// Runs the handlers added to it when the current domain unloads or the process exits, the last
	/// added first, each once.
	/// </summary>
	internal sealed class ModuleUninitializer
	{
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		private readonly Stack<EventHandler> m_handlers = new Stack<EventHandler>();

		private ModuleUninitializer()
		{
			AppDomain.CurrentDomain.DomainUnload += Uninitialize;
			AppDomain.CurrentDomain.ProcessExit += Uninitialize;
		}

		internal void AddHandler(EventHandler handler)
		{
			lock (m_handlers)
			{
				m_handlers.Push(handler);
			}
		}

		internal void Uninitialize(object source, EventArgs arguments)
		{
			lock (m_handlers)
			{
				while (m_handlers.Count > 0)
				{
					m_handlers.Pop()(source, arguments);
				}
			}
		}
	}
}

internal static class AssemblyResolver
{
	/// <summary>
	/// Loads the requested assembly from the folder that holds this library, or gives null when no
	/// such file is there.
	/// </summary>
	internal static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
	{
		string folder = Path.GetDirectoryName(typeof(AssemblyResolver).Assembly.Location);
		string path = Path.Combine(folder, new AssemblyName(args.Name).Name + ".dll");
		return File.Exists(path) ? Assembly.LoadFrom(path) : null;
	}
}
