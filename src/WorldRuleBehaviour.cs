/*
 * Holds an inspector-set unlock condition for one world. GetRule turns it into a plain WorldRule
 * that WorldsController stores and that Check tests against progress.
 */
using UnityEngine;

public class WorldRuleBehaviour : MonoBehaviour {
	public enum RuleType {
		Price, Level, Platforms
	}

	public PlatformDescriptor.WorldType world;
	public RuleType ruleType;
	public int amount;

	public WorldRule GetRule() {
		return new WorldRule(world, ruleType, amount);
	}

	public class WorldRule {
		PlatformDescriptor.WorldType world;
		public RuleType ruleType;
		public int amount;

		public WorldRule(PlatformDescriptor.WorldType w, RuleType rt, int n) {
			world = w;
			ruleType = rt;
			amount = n;
		}

		public void Check(int currentLevel, int currentPlatforms) {
			// A Level rule of 10 passes at currentLevel 10. Price rules never pass here;
			// WorldsController sells them for coins.
			if ((ruleType == RuleType.Level && currentLevel >= amount) || (ruleType == RuleType.Platforms && currentPlatforms >= amount)) {
				// Logs only the first unlock, but UnlockWorld runs on every passing check.
				if (!UserState.current.IsWorldUnlocked(world)) {
					AnalyticsController.instance.LogEvent("worldUnlocked", new System.Collections.Generic.Dictionary<string, object>() {
						{ "world", world.ToString()}
					});
				}

				UserState.current.UnlockWorld(world, true);
			}
		}
	}
}
