/*
 * Takes a snapshot of a loaded sub-level and puts it back on restart. CacheCurrentLevelState
 * gathers the ore rocks, diamonds and potions under levelContainer, or in the whole scene when no
 * container is set. It records each object's active flag, each rock's health and the tracker's
 * diamond count. ResetLevel turns off diamonds and potions that are not in the snapshot, then
 * reactivates and resets the recorded objects and restores the count. LevelManager sets the
 * container and caches after each sub-level load, so the snapshot exists before any restart.
 */
using System.Collections.Generic;
using UnityEngine;


public class LevelResetHandler : MonoBehaviour
{
    /// <summary>
    /// When null, caching and reset both search the whole scene with FindObjectsOfType, which skips
    /// inactive objects.
    /// </summary>
    [SerializeField] private Transform levelContainer;

    private List<OreRock> rocks = new List<OreRock>();
    private List<DiamondBehaviour> diamonds = new List<DiamondBehaviour>();
    private List<MagicPotionBehaviour> potions = new List<MagicPotionBehaviour>();
    /// <summary>
    /// Health and active flag of each rock as they were when cached, which ResetLevel writes back.
    /// </summary>
    private Dictionary<OreRock, int> rockHealth = new Dictionary<OreRock, int>();
    private Dictionary<OreRock, bool> rockActive = new Dictionary<OreRock, bool>();
    private Dictionary<DiamondBehaviour, bool> diamondActive = new Dictionary<DiamondBehaviour, bool>();
    private Dictionary<MagicPotionBehaviour, bool> potionActive = new Dictionary<MagicPotionBehaviour, bool>();

    /// <summary>
    /// Diamonds held before this sub-level began; a restart sets the tracker back to it, so 5 on
    /// entry plus 2 picked up returns to 5.
    /// </summary>
    private int diamondsAtSubLevelStart;

    public void SetLevelContainer(Transform container)
    {
        levelContainer = container;
    }

    public void CacheCurrentLevelState()
    {
        rocks.Clear();
        diamonds.Clear();
        potions.Clear();
        rockHealth.Clear();
        rockActive.Clear();
        diamondActive.Clear();
        potionActive.Clear();

        if (levelContainer != null)
        {
            // Passing true includes inactive children, so objects that are disabled in the prefab
            // are also recorded and restored as disabled.
            rocks.AddRange(levelContainer.GetComponentsInChildren<OreRock>(true));
            diamonds.AddRange(levelContainer.GetComponentsInChildren<DiamondBehaviour>(true));
            potions.AddRange(levelContainer.GetComponentsInChildren<MagicPotionBehaviour>(true));
        }
        else
        {
            rocks.AddRange(FindObjectsOfType<OreRock>());
            diamonds.AddRange(FindObjectsOfType<DiamondBehaviour>());
            potions.AddRange(FindObjectsOfType<MagicPotionBehaviour>());
        }

        foreach (var rock in rocks)
        {
            if (rock == null) continue;
            rockHealth[rock] = rock.CurrentHealth; 
            rockActive[rock] = rock.gameObject.activeSelf;
        }

        foreach (var diamond in diamonds)
        {
            if (diamond == null) continue;
            diamondActive[diamond] = diamond.gameObject.activeSelf;
        }

        foreach (var potion in potions)
        {
            if (potion == null) continue;
            potionActive[potion] = potion.gameObject.activeSelf;
        }
        diamondsAtSubLevelStart = LevelRewardTracker.Instance != null
            ? LevelRewardTracker.Instance.CurrentDiamonds
            : 0;
    }

    public void ResetLevel()
    {
        // The level is scanned again at reset time to find objects that appeared after the
        // snapshot.
        DiamondBehaviour[] existingDiamonds = levelContainer != null
            ? levelContainer.GetComponentsInChildren<DiamondBehaviour>(true)
            : FindObjectsOfType<DiamondBehaviour>();

        foreach (var diamond in existingDiamonds)
        {
            if (diamond == null) continue;
            // A diamond missing from the snapshot goes back to the pool when one exists, and
            // otherwise is only deactivated.
            if (!diamonds.Contains(diamond))
            {
                if (DiamondPool.Instance != null)
                {
                    DiamondPool.Instance.ReturnToPool(diamond);
                }
                else
                {
                    diamond.gameObject.SetActive(false);
                }
            }
        }

        MagicPotionBehaviour[] existingPotions = levelContainer != null
            ? levelContainer.GetComponentsInChildren<MagicPotionBehaviour>(true)
            : FindObjectsOfType<MagicPotionBehaviour>();

        foreach (var potion in existingPotions)
        {
            if (potion == null) continue;
            // Potions that appeared after the snapshot are only deactivated, since no pool is used
            // for them.
            if (!potions.Contains(potion))
            {
                potion.gameObject.SetActive(false);
            }
        }

        foreach (var rock in rocks)
        {
            if (rock == null) continue;

            bool wasActive = rockActive[rock];

            // An active rock is turned off and then on again so that its disable and enable
            // callbacks run; a rock that was inactive is simply set inactive.
            if (wasActive)
            {
                rock.gameObject.SetActive(false);
            }

            rock.gameObject.SetActive(wasActive);

            if (wasActive)
            {
                // Health is restored only for rocks that were active when cached.
                rock.ResetHealth(rockHealth[rock]);
            }

        }

        foreach (var diamond in diamonds)
        {
            if (diamond == null) continue;
            diamond.gameObject.SetActive(diamondActive[diamond]);
            // ResetState runs only on objects that end up active.
            if (diamond.gameObject.activeSelf) diamond.ResetState();
        }

        foreach (var potion in potions)
        {
            if (potion == null) continue;
            potion.gameObject.SetActive(potionActive[potion]);
            if (potion.gameObject.activeSelf) potion.ResetState();
        }
        LevelRewardTracker.Instance?.SetDiamonds(diamondsAtSubLevelStart);
    }
}
