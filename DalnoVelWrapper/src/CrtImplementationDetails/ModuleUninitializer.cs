using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
	/// <summary>
	/// Handlers are pushed onto a stack, so on unload they run in reverse order of registration.
	/// </summary>
	internal class ModuleUninitializer : System.Collections.Stack
	{	// manage graceful cleanup on singleton domain unload
		private static object _lock;
		internal static ModuleUninitializer _ModuleUninitializer;

		[System.Security.SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{	// add a shutdown handler
			bool acquired = false;
			// Preparing the constrained region and the delegate ahead of time lets the handler run
			// during shutdown without needing JIT work.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{	// do locked add
				RuntimeHelpers.PrepareConstrainedRegions();
				// The lock is released only if it was actually taken, so an exception thrown
				// inside Enter does not cause an unmatched Exit.
				System.Threading.Monitor.Enter(_lock, ref acquired);
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{	// release the lock
				if (acquired)
					System.Threading.Monitor.Exit(_lock);
			}
		}

		[System.Security.SecurityCritical]
		static ModuleUninitializer()
		{	// create the lock and the singleton
			_lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[System.Security.SecuritySafeCritical]
		private ModuleUninitializer()
		{	// register for domain unload
			EventHandler handler = new EventHandler(SingletonDomainUnload);
			// One handler covers both domain unload and process exit.
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[System.Runtime.ConstrainedExecution.PrePrepareMethod]
		[System.Security.SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{	// call registered handlers
			bool acquired = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{	// do locked reverse enumeration
				RuntimeHelpers.PrepareConstrainedRegions();
				System.Threading.Monitor.Enter(_lock, ref acquired);
				// Handlers run while the lock is held; a handler that calls AddHandler runs on
				// this same thread, and because Monitor allows the same thread to enter again, it
				// does not deadlock.
				foreach (EventHandler handler in this)
					handler.Invoke(source, arguments);
			}
			finally
			{	// release the lock
				if (acquired)
					System.Threading.Monitor.Exit(_lock);
			}
		}
	}

	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info,
		   StreamingContext context)
			: base(info, context)
		{	// construct from base class
		}

		public OpenMPWithMultipleAppdomainsException()
		{	// default construct
		}
	}
}
