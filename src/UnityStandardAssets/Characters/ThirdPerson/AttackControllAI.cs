/*
 * Caches the character and Animator on Awake, then sets the Animator bool MachineGunMode to true
 * every frame.
 */
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class AttackControllAI : MonoBehaviour
    {
        private Animator anim;
        private GTAThirdPersonCharacter linkThirdPersonCharacter;

        private void Awake()
        {
            linkThirdPersonCharacter = GetComponent<GTAThirdPersonCharacter>();
            anim = GetComponent<Animator>();
        }

        void Start()
        {
        }

        void Update()
        {
            // Set every frame, so any other change to it is overwritten on the next Update.
            anim.SetBool("MachineGunMode", true);
        }
    }
}
