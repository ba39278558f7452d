using UnityEngine;

namespace Sellaren {
	public static class AnimationExtensions { 
		/// <summary>
		/// Matches by name. A null parameters array returns false.
		/// </summary>
		public static bool HasParameter(this AnimatorControllerParameter[] parameters, string paramName) {
			if(parameters == null) {
				return false;
			}
			for(int i = 0, length = parameters.Length; i < length; ++i) {
				if(parameters[i].name == paramName) return true;
			}
			return false;
		}

		/// <summary>
		/// Similar to HasParameter(AnimatorControllerParameter[] parameters, string paramName), but allows to use an hash id rather than a string
		/// </summary>
		public static bool HasParameter(this AnimatorControllerParameter[] parameters, int paramHash) {
			if(parameters == null) {
				return false;
			}
			for(int i = 0, length = parameters.Length; i < length; ++i) {
				// nameHash is the value Animator.StringToHash gives for the parameter name.
				if(parameters[i].nameHash == paramHash) return true;
			}
			return false;
		}
	}
}
