/*
 * Locks a three-pedestal shop so only one weapon can be bought. Update moves through three phases,
 * and each one returns early, so the next check waits for a later frame. In the last phase every
 * unpurchased pedestal is cleared, once.
 */
using UnityEngine;

public class ShopWeaponLock : MonoBehaviour
{
    [SerializeField]
    private Transform pedestal1;
    [SerializeField]
    private Transform pedestal2;
    [SerializeField]
    private Transform pedestal3;

    [SerializeField]
    private WeaponGenerator pedestal1Script;
    [SerializeField]
    private WeaponGenerator pedestal2Script;
    [SerializeField]
    private WeaponGenerator pedestal3Script;

    private bool allPedestalsFilled;
    private bool weaponPickedUp;
    private bool cleared;

    private void Update()
    {
        if (!allPedestalsFilled)
        {
            // Two children per pedestal is taken to mean it is stocked; all three pedestals must
            // match.
            allPedestalsFilled = pedestal1.childCount == 2 &&
                                 pedestal2.childCount == 2 &&
                                 pedestal3.childCount == 2;
            return; //Go back and recheck status
        }

        if (!weaponPickedUp)
        {
            // A single purchase on any pedestal is enough to move on to clearing.
            weaponPickedUp = pedestal1Script.purchased || pedestal2Script.purchased || pedestal3Script.purchased;
            return; //Go back and recheck status
        }

        if (!cleared)
        {
            WeaponGenerator[] pedestalScripts = { pedestal1Script, pedestal2Script, pedestal3Script };
            Transform[] pedestals = { pedestal1, pedestal2, pedestal3 };

            for (int i = 0; i < pedestalScripts.Length; i++)
            {
                if (!pedestalScripts[i].purchased)
                {
                    // Destroys every child of an unbought pedestal and leaves bought ones
                    // untouched.
                    for (int j = pedestals[i].childCount - 1; j >= 0; j--)
                    {
                        Destroy(pedestals[i].GetChild(j).gameObject);
                    }
                }
            }
            // Set after one pass so the destruction is never repeated.
            cleared = true;
        }
    }
}
