using UnityEngine;

namespace AssemblyCSharp {
	/// <summary>
	/// Gives the player diamonds; the diamonds flying on screen are the renderer's.
	/// </summary>
	public class DiamondEmitterManager2D : MonoBehaviour {
		public void EmitNoRandom(int count, Vector3 position, float spread, bool random) {
			DataObject.GameProfile profile = StaticDataManager.getInstance().GetGameProfile();
			profile.setUserDiamond(profile.getUserDiamond() + count);
		}
	}
}
