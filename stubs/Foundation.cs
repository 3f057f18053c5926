// Stands in for Foundation of the macOS host bindings (Xamarin.Mac / .NET for macOS), as the game
// calls it: NSObject, NSAutoreleasePool, NSString (path clean-up), NSUrl, NSData, NSError and
// NSFileManager (files and the app group container). Plain .NET underneath: there is no Cocoa
// run loop on this host, so "main thread" work runs at once on the calling thread, and a group
// container is a folder under the user's local data folder.
using System;
using System.IO;
using System.Runtime.InteropServices;
using ObjCRuntime;

namespace Foundation
{
	public class NSObject : IDisposable
	{
		/// <summary>
		/// Runs the action now, on the calling thread: this host has no Cocoa main loop to queue it on.
		/// </summary>
		public void BeginInvokeOnMainThread(Action action)
		{
			action();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class NSAutoreleasePool : NSObject
	{
	}

	public class NSString : NSObject
	{
		private readonly string value;
		private IntPtr handle;

		public NSString(string str)
		{
			value = str ?? throw new ArgumentNullException(nameof(str));
		}

		/// <summary>
		/// A native copy of the text (UTF-8, zero-terminated), made on first use and freed on Dispose.
		/// </summary>
		public NativeHandle Handle
		{
			get
			{
				if (handle == IntPtr.Zero)
				{
					handle = Marshal.StringToCoTaskMemUTF8(value);
				}
				return new NativeHandle(handle);
			}
		}

		/// <summary>
		/// Expands a leading "~", removes "." and ".." and doubled or trailing slashes of an absolute path.
		/// </summary>
		public NSString StandarizePath()
		{
			string path = value;
			if (path == "~" || path.StartsWith("~/"))
			{
				path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + path.Substring(1);
			}
			if (Path.IsPathRooted(path))
			{
				path = Path.GetFullPath(path);
			}
			return new NSString(TrimTrailingSlash(path));
		}

		/// <summary>
		/// Replaces every symbolic link along an absolute path with its final target; parts that do
		/// not exist are kept as written. A relative path is returned unchanged.
		/// </summary>
		public NSString ResolveSymlinksInPath()
		{
			string path = new NSString(value).StandarizePath().value;
			if (!Path.IsPathRooted(path))
			{
				return new NSString(path);
			}
			string resolved = Path.GetPathRoot(path);
			foreach (string part in path.Substring(resolved.Length).Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				resolved = Path.Combine(resolved, part);
				FileSystemInfo target = new FileInfo(resolved).ResolveLinkTarget(true);
				if (target != null)
				{
					resolved = Path.GetFullPath(target.FullName);
				}
			}
			return new NSString(TrimTrailingSlash(resolved));
		}

		public override string ToString()
		{
			return value;
		}

		protected override void Dispose(bool disposing)
		{
			if (handle != IntPtr.Zero)
			{
				Marshal.FreeCoTaskMem(handle);
				handle = IntPtr.Zero;
			}
		}

		~NSString()
		{
			Dispose(false);
		}

		private static string TrimTrailingSlash(string path)
		{
			return path.Length > 1 ? path.TrimEnd('/') : path;
		}
	}

	public class NSUrl : NSObject
	{
		private readonly string absoluteString;
		private readonly string path;

		/// <summary>
		/// An absolute URL; an invalid one throws (UriFormatException).
		/// </summary>
		public NSUrl(string urlString)
		{
			var uri = new Uri(urlString, UriKind.Absolute);
			absoluteString = uri.AbsoluteUri;
			string p = uri.IsFile ? uri.LocalPath : Uri.UnescapeDataString(uri.AbsolutePath);
			path = p.Length > 1 ? p.TrimEnd('/') : p;
		}

		private NSUrl(string absoluteString, string path)
		{
			this.absoluteString = absoluteString;
			this.path = path;
		}

		/// <summary>
		/// A file URL for a path; a relative path is taken from the current folder.
		/// </summary>
		public static NSUrl FromFilename(string path)
		{
			string full = System.IO.Path.GetFullPath(path);
			if (full.Length > 1)
			{
				full = full.TrimEnd('/');
			}
			return new NSUrl(new Uri(full).AbsoluteUri, full);
		}

		/// <summary>
		/// The path part, unescaped and without a trailing slash (the file's path for a file URL).
		/// </summary>
		public string Path
		{
			get { return path; }
		}

		public override string ToString()
		{
			return absoluteString;
		}
	}

	public class NSData : NSObject
	{
		private readonly byte[] bytes;

		private NSData(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public static NSData FromArray(byte[] buffer)
		{
			return new NSData((byte[])buffer.Clone());
		}

		public byte[] ToArray()
		{
			return (byte[])bytes.Clone();
		}
	}

	public class NSError : NSObject
	{
		private readonly string description;

		internal NSError(string description)
		{
			this.description = description;
		}

		public override string ToString()
		{
			return description;
		}
	}

	public class NSFileManager : NSObject
	{
		private static readonly NSFileManager defaultManager = new NSFileManager();

		public static NSFileManager DefaultManager
		{
			get { return defaultManager; }
		}

		public bool FileExists(string path, ref bool isDirectory)
		{
			if (Directory.Exists(path))
			{
				isDirectory = true;
				return true;
			}
			if (File.Exists(path))
			{
				isDirectory = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The folder shared by the apps of one app group: on this host
		/// LocalApplicationData/GroupContainers/ID, made when missing as macOS does. Null when the
		/// user has no local data folder or the folder cannot be made.
		/// </summary>
		public NSUrl GetContainerUrl(string securityApplicationGroupIdentifier)
		{
			string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (string.IsNullOrEmpty(dataFolder) || string.IsNullOrEmpty(securityApplicationGroupIdentifier))
			{
				return null;
			}
			try
			{
				string container = System.IO.Path.Combine(dataFolder, "GroupContainers", securityApplicationGroupIdentifier);
				Directory.CreateDirectory(container);
				return NSUrl.FromFilename(container);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Deletes a file, or a folder with all it holds.
		/// </summary>
		public bool Remove(string path, out NSError error)
		{
			error = null;
			try
			{
				if (Directory.Exists(path))
				{
					Directory.Delete(path, true);
				}
				else if (File.Exists(path))
				{
					File.Delete(path);
				}
				else
				{
					error = new NSError("No such file or folder: " + path);
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				error = new NSError(ex.Message);
				return false;
			}
		}
	}
}
