/*
 * Shared base for modules mounted on the player base: it holds the up/down state, switches it with
 * sounds and a change event, and reports each change to the HUD. Subclasses poll IsModuleUp each
 * frame, which turns the module off below the base HP threshold, back on above it, and keeps it
 * off after forceDisable until refresh.
 */
using UnityEngine;

public class BaseModule : MonoBehaviour, IModule {
	public int            mainUnitHpThreshold { get; protected set; }

	public int            unlockPrice { get; protected set; }

	public int            upgradePrice { get; protected set; }

	public bool           isModuleUp { get; private set; }

	protected PlayerBase  mainUnit = null;

	private ModuleConfig  _moduleConfig = null;

	protected bool        _forceDisable;


	public VoidDelegate   OnModuleModeChanged = null;



	private void Awake() {
		isModuleUp = true;
	}

	/// <summary>
	/// Must run before getUnlockIndex or any state change, since both read the stored config; a
	/// second call subscribes the HUD message again, so it would show twice.
	/// </summary>
	public virtual void Init(ModuleConfig moduleConfig) {
		_moduleConfig = moduleConfig;
		OnModuleModeChanged += displayNewModuleState;
	}

	public virtual IWeapon getWeapon() {
		return null;
	}

	public virtual ModuleType getModuleType() {
		return ModuleType.None;
	}

	public virtual int getUnlockIndex() {
		return _moduleConfig.unlockIndex;
	}

	public void refresh() {
		_forceDisable = false;
	}

	public GameObject getGameObject() {
		return gameObject;
	}

	public virtual void attachToMainUnit() {
		mainUnit = Game.playerBase;
		transform.SetParent(mainUnit.transform);
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Перевод в рабочее состояние.
	/// </summary>
	public void enable() {
		// The flag is set before the hook and the event, so handlers read the new state.
		isModuleUp = true;
		onEnable();

		Game.sound.PlaySound(TapSfxType.ModuleOn);

		if (OnModuleModeChanged != null) {
			OnModuleModeChanged();
		}
	}

	/// <summary>
	/// Перевод в НЕ рабочее состояние.
	/// </summary>
	public void disable() {
		isModuleUp = false;
		Game.sound.PlaySound(TapSfxType.ModuleOff);
		onDisable();

		if (OnModuleModeChanged != null) {
			OnModuleModeChanged();
		}
	}

	public void forceDisable() {
		_forceDisable = true;
		disable();
	}

	public virtual void onEnable() { }

	public virtual void onDisable() { }

	public bool IsModuleUp() {
		// Сломан до окончания уровня.
		if (_forceDisable == true) {
			isModuleUp = false;
			return false;
		}

		// не позволим сделать включенным когда показатель HP меньше допустимого процента.
		if (mainUnit != null && mainUnit.hp < mainUnitHpThreshold) {
			// Already down: return without calling disable, so the off sound and event fire only
			// once per drop. E.g. with threshold 30, hp 25 disables once; when hp is back at 40,
			// the check below re-enables.
			if (isModuleUp == false) {
				return false;
			}
			disable();
			return false;
		}
		// Если мы НЕ включены, то включим.
		if (isModuleUp == false) {
			enable();
		}
		return isModuleUp;
	}

	private void displayNewModuleState() {
		string moduleStateText = isModuleUp ?   STRING.Get(StringIDs.enabled.ToString()) : 
												STRING.Get(StringIDs.disabled.ToString());
		moduleStateText = STRING.Get(_moduleConfig.moduleName) + " " + moduleStateText;
		Game.ui.hud.landscapePanel.displayModuleStates(moduleStateText, _moduleConfig.moduleName);
	}
}
