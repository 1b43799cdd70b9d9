/*
 * Keeps one module per ModuleType for the player, creating modules through the factory and hiding
 * rather than destroying them on removal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModulesHolder : MonoBehaviour {
	private List<IModule> _activeModules = new List<IModule>();

	/// <summary>
	/// Returns the live list, so callers' changes affect the holder.
	/// </summary>
	public List<IModule> getModules() {
		return _activeModules;
	}

	public bool addModule(ModuleType mt) {
		if (getModuleByType(mt) == null) {
			var module     = ModulesFactory.instance.CreateModule(mt).GetComponent<IModule>();
			var moduleConf = Config<ModulesConfig>.instance.modules.FirstOrDefault(x => x.moduleType == mt);
			module.Init(moduleConf);
			_activeModules.Add(module);
		} else {
			// Removed modules stay in the list, so adding the type again just reactivates them.
			getModuleByType(mt).getGameObject().SetActive(true);
		}

		return false;
	}

	public bool removeModule(ModuleType mt) {
		getModuleByType(mt).getGameObject().SetActive(false);
		return false;
	}

	public void clearModules() {
		if (_activeModules != null && _activeModules.Count != 0) {
			foreach (var m in _activeModules) {
				UnityEngine.Object.Destroy(m.getGameObject());
			}
		}
		_activeModules.Clear();
	}

	public void refreshModules() {
		Game.ui.hud.landscapePanel.resetModuleDisplay();
		foreach(var module in _activeModules) {
			// enable raises each module's HUD message after the reset; refresh then lifts any
			// forced disable.
			module.enable();
			module.refresh();
		}
	}

	public IModule getModuleByType(ModuleType mt) {
		return _activeModules.FirstOrDefault(x => x.getModuleType() == mt);
	}
}
