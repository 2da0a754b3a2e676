// Stands in for the Unity engine's Android bridge: a plain device answering the calls the game makes.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Answers a fixed set of Java calls by class and member name off-device, with no Java VM
	/// behind it; any other call throws NoSuchMethodError, and Dispose does nothing, whereas
	/// Unity's bridge releases the Java reference.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		internal readonly object[] args;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
		}

		public T Call<T>(string methodName, params object[] args) => (T)Answer(methodName, args);
		public void Call(string methodName, params object[] args) => Answer(methodName, args);
		public T Get<T>(string fieldName) => (T)Answer(fieldName, null);
		public void Dispose() { }

		protected virtual object Answer(string member, object[] args)
		{
			switch (className + "." + member)
			{
				case "android.app.Activity.getFilesDir":
					return new AndroidJavaObject("java.io.File", Path.Combine(Application.persistentDataPath, "files"));
				case "java.io.File.getCanonicalPath":
					return Directory.CreateDirectory((string)this.args[0]).FullName;
				case "android.app.Activity.getResources":
					return new AndroidJavaObject("android.content.res.Resources");
				case "android.content.res.Resources.getDisplayMetrics":
					return new AndroidJavaObject("android.util.DisplayMetrics");
				case "android.util.DisplayMetrics.density":
					return Engine.density;
				case "android.app.Activity.getPackageManager":
					return new AndroidJavaObject("android.content.pm.PackageManager");
				case "android.content.pm.PackageManager.getApplicationInfo":
					// Always throws here, so every package queried looks uninstalled.
					throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + args[0]);
				case "android.app.Activity.startActivity":
					// A VIEW intent opens its address; the app goes to the background and comes back.
					var intent = (AndroidJavaObject)args[0];
					if (intent.args.Length > 1 && intent.args[1] is AndroidJavaObject uri) Engine.openedUrls.Add((string)uri.args[0]);
					Engine.Pause(true);
					Engine.Pause(false);
					return null;
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + member);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName) => (T)Answer(fieldName, null);
		public T CallStatic<T>(string methodName, params object[] args) => (T)Answer(methodName, args);

		protected override object Answer(string member, object[] args)
		{
			switch (className + "." + member)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity":
					return new AndroidJavaObject("android.app.Activity");
				case "android.net.Uri.parse":
					return new AndroidJavaObject("android.net.Uri", args[0]);
			}
			return base.Answer(member, args);
		}
	}

	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}
}
