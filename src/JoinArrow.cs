/*
 * Builds marker arrows from the Resources prefabs named by the two constants and aims them at an
 * NPC or a car. Each arrow is created at the origin and handed its target through ArrowAnimation,
 * which then moves it; nothing here parents it.
 */
using UnityEngine;


public static class JoinArrow
{

    private const string greenArrow = "Arrow_npc_green";
    private const string redArrow = "Arrow_npc_red";

    public enum ColorArrow
    {
        RED,
        GREEN
    }

    public static GameObject TargetArrowNPC(GameObject goNPC, ColorArrow colorArrow)
    {
        GameObject newArroyPrefabs = null;

        switch(colorArrow)
        {
            case ColorArrow.GREEN: newArroyPrefabs = Resources.Load<GameObject>(greenArrow);
                break;
            case ColorArrow.RED: newArroyPrefabs = Resources.Load<GameObject>(redArrow);
                break;
        }

        GameObject goNewArrow = GameObject.Instantiate(newArroyPrefabs, Vector3.zero, Quaternion.identity);
        
        // The arrow tracks the hips bone, so it follows the body rather than the object's root,
        // floating 1.8 units above it.
        Transform bone = goNPC.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Hips);  
       
        goNewArrow.GetComponent<ArrowAnimation>().UpdateNewArrowPosition(bone, 1.8f);
            

        return goNewArrow;
    }

    public static GameObject TargetArrowCar(GameObject goCAR, ColorArrow colorArrow, bool bigCar)
    {
        GameObject newArroyPrefabs = null;

        switch(colorArrow)
        {
            case ColorArrow.GREEN: newArroyPrefabs = Resources.Load<GameObject>(greenArrow);
                break;
            case ColorArrow.RED: newArroyPrefabs = Resources.Load<GameObject>(redArrow);
                break;
        }

        GameObject goNewArrow = GameObject.Instantiate(newArroyPrefabs, Vector3.zero, Quaternion.identity);

        // Big cars get the arrow 3 units above their origin, and other cars get it 2 units above.
        goNewArrow.GetComponent<ArrowAnimation>().UpdateNewArrowPosition(goCAR.transform, bigCar ? 3.0f : 2f);

        return goNewArrow;
    }
}
