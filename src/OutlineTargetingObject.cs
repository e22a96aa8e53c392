/*
 * Outlines whatever the player's user-control component reports as its battle target, polling
 * twice a second. Once the player is cached, each poll either outlines the current target or, when
 * there is none, restores the last outlined object. Outlining gives every renderer under the
 * target its own copy of the base outline material, carrying that renderer's main texture. The
 * original shared material is kept in a list so it can be put back. Switching targets restores the
 * old object before the new one is outlined.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutlineTargetingObject : MonoBehaviour
{
    [SerializeField]
    private Material baseOutlineMaterial;

    private Transform _outlinedObj;

    /// <summary>
    /// Pairs a renderer with the shared material it had before outlining, so DeactivateOutline can
    /// put that material back.
    /// </summary>
    private struct OutlinedMeshes
    {
        private Renderer _rendMesh;
        private Material _baseMaterial;

        public OutlinedMeshes(Renderer renderMesh, Material baseNaterial)
        {
            _rendMesh = renderMesh;
            _baseMaterial = baseNaterial;
        }

        public Renderer RendMesh
        {
            get
            {
                return _rendMesh;
            }
        }

        public Material BaseMaterial
        {
            get
            {
                return _baseMaterial;
            }
        }
    }

    private List<OutlinedMeshes> _outlinedMeshesList = new List<OutlinedMeshes>();

    private UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter _playerPersonal;
    private UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl _playerUserController;

    private void Start()
    {
        InvokeRepeating("Work", 0, 0.5f);
    }

    private void Work()
    {
        if (_playerPersonal == null)
        {
            if (GameObject.FindGameObjectWithTag("Player") && GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>())
            {
                _playerPersonal = GameObject.FindGameObjectWithTag("Player").GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>();
                _playerUserController = _playerPersonal.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonUserControl>();
            }
        }
        else
        {
            if(_playerUserController.BattleTarget != null)
            {
                ActivateOutline(_playerUserController.BattleTarget);
            }
            else
            {
                if(_outlinedObj != null)
                {
                    DeactivateOutline();
                }
            }
        }
    }

    private void ActivateOutline(Transform obj)
    {
        // Comparing instance IDs makes repeated polls on the same target do nothing, so materials
        // are not cloned again every half second.
        if (_outlinedObj == null)
        {
            InitOutline(obj);
        }
        else if (_outlinedObj.GetInstanceID() != obj.GetInstanceID())
        {
            DeactivateOutline();
            InitOutline(obj);
        }
    }

    private void DeactivateOutline()
    {
        _outlinedObj = null;
        foreach (OutlinedMeshes mesh in _outlinedMeshesList)
        {
            // At this point sharedMaterial is the per-renderer outline copy that InitOutline
            // assigned through material, so destroying it frees that copy before the original is
            // restored.
            Destroy(mesh.RendMesh.sharedMaterial);
            mesh.RendMesh.sharedMaterial = mesh.BaseMaterial;
        }
        _outlinedMeshesList.Clear();
    }

    private void InitOutline(Transform obj)
    {
        _outlinedMeshesList.Clear();
        _outlinedObj = obj;
        Renderer[] rendMeshes = obj.GetComponentsInChildren<Renderer>();

        foreach (Renderer r in rendMeshes)
        {
            _outlinedMeshesList.Add(new OutlinedMeshes(r, r.sharedMaterial));
            Material outlineMaterial = new Material(baseOutlineMaterial);
            outlineMaterial.mainTexture = r.sharedMaterial.mainTexture;
            r.material = outlineMaterial;
        }
    }
}
