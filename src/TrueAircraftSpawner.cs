/*
 * Creates aircraft through AircraftFactory and gives each one a SplineInterpolator path. A path
 * comes from a spline holder picked at random from the aircraft config. It is posed on a temporary
 * copy with a random flip and tilt, and the holders used are destroyed after setup.
 */
using UnityEngine;
using System;
using System.Linq;

public class TrueAircraftSpawner : MonoBehaviour
{

	private SplineInterpolator GetRandomSplineInterpolator(SplineHolder customSpline)
	{
		// When allowFlip is set, the spline flips half the time, and it tilts by a random angle
		// within plus or minus MaxRotation degrees. The copy exists so that its transforms carry
		// that pose into the interpolator.
		bool inverted = (customSpline.allowFlip && UnityEngine.Random.Range(0f, 1f) < 0.5f);
		float maxRotation = customSpline.MaxRotation;
		SplineHolder holder = Instantiate(customSpline, customSpline.transform.position, Quaternion.Euler(0, inverted ? 180 : 0, UnityEngine.Random.Range(-maxRotation, maxRotation)));
		Transform[] transforms = holder.GetTransforms();
		SplineInterpolator interpolator = new SplineInterpolator();
		customSpline.SetupSplineInterpolator(interpolator, transforms);
		Destroy(holder.gameObject);
		return interpolator;
	}

    public SplineHolder CreateSplineHolder(AircraftConfig config)
    {
        // The int overload of Random.Range excludes its upper bound, so every entry can be picked;
        // an empty splines list fails on the index.
        string id = config.splines[UnityEngine.Random.Range(0, config.splines.Count)];
        return SplineFactory.instance.CreateSplineHolder(id);
    }

    public IAircraft SpawnEnemy(AircraftConfig aircraftConfig, string id, IAircraft leader = null, SplineHolder splineHolder = null, float currentTime = 0f)
    {
        var enemy = AircraftFactory.instance.CreateAircraft(id);
        // The current spawn count becomes the aircraft's id; this method does not increment it.
        int enemyId = Game.TrueLevelManager.currentLevel.totalEnemiesSpawned;
        
        SplineHolder holder = null;
        SplineInterpolator interpolator;

        if (leader == null && splineHolder == null)
        {
            holder = CreateSplineHolder(aircraftConfig);

            interpolator = GetRandomSplineInterpolator(holder);
        }
        else if (leader == null)
        {
            holder = splineHolder;
            interpolator = GetRandomSplineInterpolator(holder);
        }
        else
        {
            // A follower reuses its leader's interpolator instead of getting its own path.
            interpolator = leader.spline;
        }

        // A splineHolder passed in is destroyed here as well, so the caller must not reuse it.
        if (holder != null)
        {
            Destroy(holder.gameObject);
        }

        

        if (enemy.getAircraftType == AircraftType.bomber1f117 || enemy.getAircraftType == AircraftType.bomber2b2)
        {
            GameObject stealth = ModulesFactory.instance.CreateModule(ModuleType.Stealth);
            // Passing false keeps the stealth module's local pose relative to the bomber.
            stealth.transform.SetParent(enemy.getTransform, false);
        }

        

        enemy.InitializeAircraft(aircraftConfig, interpolator, enemyId, currentTime);
        return enemy;
    }

    public IAircraft SpawnFriendlyAircraft(string aircraftId, int z)
    {
        var config = Config<EnemiesConfig>.instance.aircrafts.FirstOrDefault(x => x.id == aircraftId);
        if (config == null)
        {
            Debug.LogWarning("Prefab not found: " + aircraftId);
            return null;
        }

        var enemy = AircraftFactory.instance.CreateAircraft(aircraftId);

        SplineHolder holder = CreateSplineHolder(config);

        SplineInterpolator interpolator = GetRandomSplineInterpolator(holder);

        enemy.InitializeAircraft(config, interpolator, z, 0);

        if (holder != null)
        {
            Destroy(holder.gameObject);
        }
        return enemy;
    }

    public void Hide()
    {
        Debug.Log("Hide");
    }
}
