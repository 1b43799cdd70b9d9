/*
 * Holds module prefabs and clones the first one whose getModuleType matches the requested
 * ModuleType. It returns the clone's GameObject, or logs an error and returns null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModulesFactory : MonoBehaviour {
	
	[SerializeField] private List<BaseModule> _modules;
    public GameObject reinforcementButton;
    
	public static ModulesFactory instance { get; private set; }
	
	void Awake() {
		instance = this;
	}
	
	public GameObject CreateModule(ModuleType mt) {
		var prefab = _modules.FirstOrDefault(x => x.getModuleType() == mt);
		if (prefab != null) {
			return Instantiate (prefab.gameObject);
		}
		
		Debug.LogError(mt + " module not found in factory");
		return null;
	}
}
