/*
 * Casts a magic ball from the character's hands, driven by animation events. OnCreateMagicBall
 * picks a cast type for the animator, then finds which configured animation is playing on layer 2.
 * That tells it whether the ball sits in the left hand, the right hand or both, and it spawns the
 * ball there. Update keeps pulling the held ball toward that hand or the point between the hands.
 * OnThrowMagicBall launches the ball at the target's spine, or straight ahead with no target, then
 * drops the reference so the next cast starts fresh.
 */
using System;
using UnityEngine;

public class MagicAttack : RangedWeapon
{
    [Serializable]
    public class DataAniamtion
    {
        public string nameAnimation;
        public TypeAnimation typeAnimation;
    }

    public enum TypeAnimation : int
    {
        LEFT_HAND,
        RIGHT_HAND,
        BOTH_HANDS
    }

    [SerializeField]
    private DataAniamtion[] _dataAniamtions;

    private Animator _animator;
    public HumanBodyBones leftHand;
    public HumanBodyBones rightHand;
    private MagicBall magicBall;

    private DataAniamtion dataAniamtion;
    public GameObject prefabBall;

    /// <summary>
    /// lastTypeAnimation is the last value written to CastType, and countRepeat counts how many
    /// rolls in a row came up the same.
    /// </summary>
    private int lastTypeAnimation;
    private int countRepeat;

    [SerializeField]
    private float _speedMagicBall = 3;

    /// <summary>
    /// Speed in units per second at which a held ball moves toward its hand point, so it trails the
    /// hand rather than snapping to it.
    /// </summary>
    [SerializeField]
    public float _speedMagicBallInHands = 10;

    [SerializeField]
    private float _magicBallLifeTime = 10;

	// Update is called once per frame
	void Update () 
    {
        // There is nothing to move before a ball is created or after it is thrown.
        if (!magicBall) return;
        if (_animator == null)
            _animator = transform.root.GetComponent<Animator>();

        if (dataAniamtion != null && magicBall != null)
        {
            if (dataAniamtion.typeAnimation == TypeAnimation.BOTH_HANDS)
            {
                var positionRHand = _animator.GetBoneTransform(rightHand).position;
                var positionLHand = _animator.GetBoneTransform(leftHand).position;
                var ray = new Ray(positionRHand, positionLHand - positionRHand);
                // The ray direction is normalized, so a step of half the hand distance lands on
                // the midpoint: hands at (0,1,0) and (0.4,1,0) give (0.2,1,0).
                var point = ray.GetPoint(Vector3.Distance(positionRHand, positionLHand) / 2);
                magicBall.transform.position = Vector3.MoveTowards(magicBall.transform.position, point, Time.deltaTime * _speedMagicBallInHands);
            }
            else
            {
                var positionHand = _animator.GetBoneTransform((dataAniamtion.typeAnimation == TypeAnimation.RIGHT_HAND) ? rightHand : leftHand).position;
                magicBall.transform.position = Vector3.MoveTowards(magicBall.transform.position, positionHand, Time.deltaTime * _speedMagicBallInHands);
            }
        }
	}

    public void OnCreateMagicBall ()
    {
        // Cleared first, so a failed lookup below leaves it null and OnThrowMagicBall then refuses
        // to throw.
        dataAniamtion = null;
        if (_animator == null)
            _animator = transform.root.GetComponent<Animator>();

        var typeAnim = UnityEngine.Random.Range(0, 2);

        // Integer Random.Range excludes the upper bound, so each roll is 0 or 1. A roll that
        // differs from the last one is written to CastType and resets countRepeat; a repeated roll
        // increments countRepeat and leaves CastType unchanged.
        while (true)
        {
            typeAnim = UnityEngine.Random.Range(0, 2);

            if (lastTypeAnimation != typeAnim)
            {
                _animator.SetInteger("CastType", typeAnim);
                countRepeat = 0;
                lastTypeAnimation = typeAnim;
                break;
            }
            else
            {
                countRepeat += 1;
            }

            if (countRepeat <= 2)
            {
                break;
            }

        }

        // The first configured name that matches the current state on layer 2 decides which hand
        // or hands are used.
        for (int i = 0; i < _dataAniamtions.Length; i++)
        {
            if (_animator.GetCurrentAnimatorStateInfo(2).IsName(_dataAniamtions[i].nameAnimation))
            {
                dataAniamtion = _dataAniamtions[i];
                break;
            }
        }

        if (dataAniamtion == null)
        {
            Debug.LogError("Not finding dataAniamtion!");
            return;
        }

        if (dataAniamtion.typeAnimation == TypeAnimation.BOTH_HANDS)
        {
            var positionRHand = _animator.GetBoneTransform(rightHand).position;
            var positionLHand = _animator.GetBoneTransform(leftHand).position;
            var ray = new Ray(positionRHand, positionLHand - positionRHand);
            var pointCreate = ray.GetPoint(Vector3.Distance(positionRHand, positionLHand) / 2);
            magicBall = CreateMagicBall(pointCreate);
        }
        else
        {
            var positionHand = _animator.GetBoneTransform((dataAniamtion.typeAnimation == TypeAnimation.RIGHT_HAND) ? rightHand : leftHand).position;
            magicBall = CreateMagicBall(positionHand);
        }
    }

    public void OnThrowMagicBall(CharLife targetCharacterCharLife)
    {
        if (dataAniamtion == null)
        {
            Debug.LogError("Not finding dataAniamtion!");
            return;
        }

        if (!magicBall) return;
        if (_animator == null)
            _animator = transform.root.GetComponent<Animator>();

        if (!targetCharacterCharLife)
        {
            // With no target the ball flies along the character's forward direction, with no
            // aiming.
            magicBall.Throw(transform.root.forward, _speedMagicBall, transform.root, _magicBallLifeTime);
            magicBall = null;
            return;
        }

        if (dataAniamtion.typeAnimation == TypeAnimation.BOTH_HANDS)
        {
            var positionRHand = _animator.GetBoneTransform(rightHand).position;
            var positionLHand = _animator.GetBoneTransform(leftHand).position;
            var ray = new Ray(positionRHand, positionLHand - positionRHand);
            var start = ray.GetPoint(Vector3.Distance(positionRHand, positionLHand) / 2);
            // GetTargetPosition aims at the Spine bone of the Animator on the target's root, so
            // targets need a humanoid Animator there.
            var end = GetTargetPosition(targetCharacterCharLife.transform);
            var directionToTarget = (end - start).normalized;

            magicBall.Throw(SetVectorX(transform.root, directionToTarget), _speedMagicBall, transform.root, _magicBallLifeTime);
        }
        else
        {
            var positionHand = _animator.GetBoneTransform((dataAniamtion.typeAnimation == TypeAnimation.RIGHT_HAND) ? rightHand : leftHand).position;
            var directionToTarget = (GetTargetPosition(targetCharacterCharLife.transform) - positionHand).normalized;
            magicBall.Throw(SetVectorX(transform.root, directionToTarget), _speedMagicBall, transform.root, _magicBallLifeTime);
        }

        magicBall = null;
    }

    private Vector3 GetTargetPosition(Transform target)
    {
        return target.root.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Spine).position;
    }

    private MagicBall CreateMagicBall(Vector3 pointCreate)
    {
        var magicBall = Instantiate(prefabBall).GetComponent<MagicBall>();
        magicBall.transform.position = pointCreate;
        return magicBall;
    }

    private Vector3 SetVectorX(Transform human, Vector3 directionToTarget)
    {
        // Drops the sideways part of the direction in the character's local space, so aiming only
        // tilts forward and up or down. The result is not normalized again: with unit scale, local
        // (0.6, 0, 0.8) becomes (0, 0, 0.8), and the ball moves at 0.8 of its speed.
        var localDirection = transform.root.InverseTransformVector(directionToTarget);
        localDirection.x = 0;
        localDirection = transform.root.TransformVector(localDirection);
        return localDirection;

    }
}
