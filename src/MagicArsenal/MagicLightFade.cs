/*
 * Dims the Light on this object linearly to zero over life seconds and, when killAfterLife is set,
 * destroys the object once intensity reaches zero.
 */
using UnityEngine;

namespace MagicArsenal {
	public class MagicLightFade : MonoBehaviour {
		Light li;
		float initIntensity;	
		[Header ("Seconds to dim the light")] public float life = 0.2f;
		public bool killAfterLife = true;

		void Start () {
			//The lightsource is assigned
			if (gameObject.GetComponent<Light>()) {
				li = gameObject.GetComponent<Light>();
				initIntensity = li.intensity;
			} else {
				print ("No light object found on "+gameObject.name);
			}
		}
		void Update () {
			//Make the lightsource gradually dim
			if (gameObject.GetComponent<Light>()) {
				// Each frame removes deltaTime/life of the starting intensity, e.g. intensity 2
				// with life 0.2 drops 0.5 over a 0.05 s frame.
				li.intensity -= initIntensity * ( Time.deltaTime / life );
				if (killAfterLife) {
					if (li.intensity <= 0) {
						Destroy (gameObject);
					}
				}
			}
		}
	}
}
