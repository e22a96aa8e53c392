using UnityEngine;

namespace Quest.Racing
{
    // Marks a car taking part in a race: nobody may get into it (CarDetecting).
    public class CarRacing : MonoBehaviour
    {
    }
}
