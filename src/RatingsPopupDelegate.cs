/*
 * Handles the player's answer to an iOS rating prompt and stores when to ask again. Button 0 moves
 * PlayerProfile.ratingsNextLevel through the cycle 9, 32, 53, 9, adds 4 and saves it to
 * PlayerPrefs. Button 1 opens the store review page, moves the level through the same cycle
 * without adding 4, and saves ratingsHasRated = 1.
 */
using U3DXT.iOS.Native.UIKit;

public class RatingsPopupDelegate : UIAlertViewDelegate
{
		string appID = "YOUR_APP_ID";
		public RatingsPopupDelegate() {}
		public override void Cancel(UIAlertView alertView)
		{
				UnityEngine.Debug.Log("Clicked on Cancel Button");
		}

		public override void DidDismissWithButtonIndex(UIAlertView alertView, int buttonIndex){
				// Only indices 0 and 1 are handled; any other button index changes nothing.
				switch(buttonIndex)
				{
						// NO THANKS
						case 0:
								switch(PlayerProfile.ratingsNextLevel){
									case 9 : PlayerProfile.ratingsNextLevel = 32; break;
									case 32 : PlayerProfile.ratingsNextLevel = 53; break;
									case 53 : PlayerProfile.ratingsNextLevel = 9; break;
								}
								// Example: 9 becomes 32 and then 36. A value outside the cycle is
								// only raised by 4, so 36 becomes 40.
								PlayerProfile.ratingsNextLevel += 4; 
								UnityEngine.PlayerPrefs.SetInt("ratingsNextLevel", PlayerProfile.ratingsNextLevel);
								UnityEngine.Debug.Log("Clicked on Later. Next level: " + PlayerProfile.ratingsNextLevel);
								break;
						// YES!
						case 1:
								// appID is inserted as the id query parameter of the review page
								// address.
								UnityEngine.Application.OpenURL(("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=" + appID + "&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software"));
								switch(PlayerProfile.ratingsNextLevel){
									case 9 : PlayerProfile.ratingsNextLevel = 32; break;
									case 32 : PlayerProfile.ratingsNextLevel = 53; break;
									case 53 : PlayerProfile.ratingsNextLevel = 9; break;
								}
								// Only this flag is written to PlayerPrefs on this branch; the
								// level changed just above is kept in memory only.
								PlayerProfile.ratingsHasRated = 1;
								UnityEngine.PlayerPrefs.SetInt("ratingsHasRated", PlayerProfile.ratingsHasRated);
								UnityEngine.Debug.Log("Clicked on Yes.");
								break;
				}
		}
}
