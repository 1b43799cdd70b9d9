/*
 * Spins the object at rotateVector degrees per second around each axis, in its local axes or the
 * world axes depending on rotateSpace.
 */
using UnityEngine;

namespace MagicArsenal {
	public class MagicRotation : MonoBehaviour {
		
		public enum spaceEnum {Local,World };
		public spaceEnum rotateSpace = spaceEnum.Local; //Local or World space
		[Header ("Rotate axises by degrees per second")]
		public Vector3 rotateVector = Vector3.zero;
		
		void Start () {
		
		}
		
		void Update () {

			if (rotateSpace == spaceEnum.Local) {
				// Scaling by deltaTime keeps the speed independent of frame rate.
				transform.Rotate(rotateVector * Time.deltaTime);
			} 
			if (rotateSpace == spaceEnum.World) {							//World rotation
				transform.Rotate (rotateVector * Time.deltaTime, Space.World);
			}
		}
	}
}
