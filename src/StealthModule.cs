/*
 * Hides its parent aircraft until a radar flags it, it takes damage or it comes within
 * visableDistance; visibility changes trigger the aircraft's stealth animations and shadow.
 */
using UnityEngine;

public class StealthModule : BaseModule {
	public bool affectedByRadar;

	public  bool isVisable { 
		get {
			return _isVisable;
		}
		private set {
			if (_isVisable != value) {
				string animName = value ? "stealth-off" : "stealth-on";
				_targetBaseAircraft.animator.SetTrigger(animName);
				// The field still holds the old value, so !_isVisable equals the new one: the
				// shadow shows exactly when visible.
				_targetBaseAircraft.shadowContainerTransform.gameObject.SetActive(!_isVisable);
			}
			_isVisable = value;
		}
	}

	public float visableDistance = 5f;

	private BaseAircraft _targetBaseAircraft;

	private bool _isVisable = true;
	
	private void Start() {
		_targetBaseAircraft = transform.parent.GetComponent<BaseAircraft>();
		isVisable = false;
	}

	private void Update() {
		if (affectedByRadar || _targetBaseAircraft.maxHp.IntValue != _targetBaseAircraft.hp || _targetBaseAircraft.distance <= visableDistance) {
			isVisable = true;
		} else {
			isVisable = false;
		}
	}

	public override ModuleType getModuleType() {
		return ModuleType.Stealth;
	}
}
