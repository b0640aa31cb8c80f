// Stand-in for the Noah ad / offerwall SDK: no ads are shown and no rewards are given
namespace NoahUnity
{
	public class Noah
	{
		public enum BannerSize
		{
			SMALL,
			BIG,
		}

		public enum BannerEffect
		{
			none,
			slide,
			fade,
		}

		public enum RewardEffect
		{
			AllReward,
			OnlyRewardVideo,
		}

		public enum Orientation
		{
			VERTICAL,
			HORIZONTAL,
			PORTRAIT_ONLY,
			LANDSCAPE_ONLY,
		}

		static readonly Noah sInstance = new Noah();

		RewardEffect mRewardEffect = RewardEffect.AllReward;

		public static Noah Instance
		{
			get { return sInstance; }
		}

		public void SetRewardEffect(RewardEffect effect)
		{
			mRewardEffect = effect;
		}

		// no offers are on hand here
		public bool GetOfferFlag()
		{
			return false;
		}

		public void Offer(string userId, Orientation orientation)
		{
			UnityEngine.Debug.Log("[Noah] offer wall not available (user " + userId + ")");
		}
	}
}
