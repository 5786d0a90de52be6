/*
 * Holds a character's shop and gameplay data. In Awake, respawnTime starts at -1, and a hero
 * copies its booster levels from the stats stored for its ID.
 */
using UnityEngine;

[RequireComponent(typeof(Bogyo))]
public class Character : MonoBehaviour
{
    public int ID = -1;
    public string Name;
    public string Descr;
    public string SKU;
    public Price Price;
    public int crystalPrice;
    public int hardPrice;
    public GameObject crystalPrefab;

    public bool isHero;

    public Pickup.ePickupType pickupAbility;
    public CharacterBoosters boosters;

    public float respawnTime
    {
        get;
        set;
    }

    void Awake()
    {
        respawnTime = -1f;
        if (isHero)
        {
            CharacterStats cs = CharacterStats.GetStats(ID);
            boosters.SetLevels(cs.boosterLevels);
        }
    }
}
