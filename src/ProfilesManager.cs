/*
 * Creates the single shared Profile and publishes it before Load, because achievement checks in
 * Load read currentProfile.
 */
using UnityEngine;

public class ProfilesManager {
	public static Profile currentProfile {
		get { return mCurrentProfile; }
	}

	private static Profile mCurrentProfile;

	public static void Init() {
		Profile profile = new Profile();
		mCurrentProfile = profile;
		profile.Load();
	}
}
