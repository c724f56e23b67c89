// Stand-in for the engine's UnityEngine.Social and UnityEngine.SocialPlatforms: a local platform whose sign-in answers Social.SignInSucceeds.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		// Set by the start program or a test: whether Authenticate succeeds (default: not signed in).
		public static bool SignInSucceeds;
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public bool authenticated { get; private set; }
			public bool underage { get { return false; } }
			public string userName { get { return authenticated ? "Player" : ""; } }
			public string id { get { return authenticated ? "1" : "0"; } }
			public void Authenticate(Action<bool> callback)
			{
				authenticated = Social.SignInSucceeds;
				callback?.Invoke(authenticated);
			}
		}

		public ILocalUser localUser { get; } = new User();
	}
}
