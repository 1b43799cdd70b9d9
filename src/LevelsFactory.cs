/*
 * Turns a LevelConfig into an ILevel object chosen by its levelType. It also builds the three
 * tutorial levels, which take no config. Awake publishes the factory through the static instance.
 */
using System;
using UnityEngine;

public class LevelsFactory : MonoBehaviour {
	public static LevelsFactory instance { get; private set; }
	
	void Awake() {
		instance = this;
	}
	
	/// <summary>
	/// LevelType.None returns null, and a value outside the listed cases throws
	/// ArgumentOutOfRangeException. The Endless branch ignores config.
	/// </summary>
	public ILevel CreateLevel(LevelConfig config) {
        switch (config.levelType) {
            case LevelType.None:
                break;
		    case LevelType.BasicLevel:
			    return new BasicLevel(config);
            case LevelType.Survival:
                return new SurvivalLevel(config);
            case LevelType.FruitNinja:
                return new FruitNinjaLevel(config);
            case LevelType.Endless:
                return new EndlessLevel();
            default:
                throw new ArgumentOutOfRangeException("config", config.levelType, null);
        }
        return null;
	}

    public ILevel CreateTutorialLevel() {
        return new TutorialLevel();
    }

    public ILevel CreateFreezerTutorialLevel() {
        return new FreezerTutorialLevel();
    }

    public ILevel CreateAidJetTutorialLevel() {
        return new AidJetTutorialLevel();
    }
}
