/*
 * Keeps a companion character beside the player-tagged object and pulls it into the player's
 * fights. Damage events from NPCEventMaster reach HelpToCharacter, which picks an attack target.
 * FixedUpdate then keeps the AICharacter attacking that target, or following the player once the
 * target is gone.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class Ally : MonoBehaviour
{
    /// <summary>
    /// When false, damage events are ignored and the companion only follows.
    /// </summary>
    [SerializeField] bool _isHelpingAttack;
    Transform _ally;
    AICharacter _ai;
    GTAThirdPersonCharacter _tpc;
    Transform _attackTarget;

    void Awake ()
    {
        _ai = GetComponent<AICharacter>();
        _tpc = GetComponent<GTAThirdPersonCharacter>();
    }

    void Start ()
    {
        _ally = GameObject.FindGameObjectWithTag("Player").transform;
    }

    void FixedUpdate ()
	{
        // Attack is sent again only when the AI has switched away from the target, so the order is
        // not resent every physics step.
        if (_attackTarget != null && _ai.AttackTarget != _attackTarget)
        {
            _ai.Attack(_attackTarget);
        }
        // A destroyed target compares equal to null here, so the companion goes back to following.
        if(_attackTarget == null)
        {
            _ai.Follow(_ally);
        }
	}

    void OnEnable ()
    {
        if (NPCEventMaster.Instance != null)
        {
            NPCEventMaster.Instance.OnNPCDamaged += HelpToCharacter;
        }
    }
    void OnDisable ()
    {
        if (NPCEventMaster.Instance != null)
        {
            NPCEventMaster.Instance.OnNPCDamaged -= HelpToCharacter;
        }
    }


    void HelpToCharacter (CharLife victum, GameObject damager)
    {
        if (_isHelpingAttack)
        {
            if (victum.Equals(_ally.GetComponent<CharLife>()))
            {
                CharLife attacker = damager.GetComponentInParent<CharLife>();
                if (attacker != null && !attacker.Equals(GetComponent<CharLife>()))
                {
                    _ai.Attack(attacker.transform);
                    _attackTarget = attacker.transform;
                }
            }
            // In this second case the player is the damager, so the companion joins in against the
            // victim.
            if (damager.GetComponentInParent<CharLife>() != null && damager.GetComponentInParent<CharLife>().Equals(_ally.GetComponent<CharLife>()))
            {
                if (victum != null && !victum.Equals(GetComponent<CharLife>()))
                {
                    _ai.Attack(victum.transform);
                    _attackTarget = victum.transform;
                }
            }
        }
    }
}
