/*
 * Switches a character among animation rigs indexed by CharAnim, moves one shared head onto the
 * active rig's head slot, and shows helmet and health pieces according to a health value. Awake
 * initializes every rig and the head, then records the head's sprites with their authored orders.
 * Each LateUpdate, the head sprites are sorted from the active rig's root position with the same
 * formula Billboard uses, which relies on the camera statics that BillboardController sets.
 */
using UnityEngine;
public enum CharAnim
{
    idle,
    jump,
    fly,
    stunned,
    bigjump, duck, slowdown, resting, rested, drivestart, drive, driveend, launch, land, lookback, surf, sjump, sbigjump, sduck,
    none
}

public class CharacterController : MonoBehaviour 
{
    [SerializeField] public AudioCue p_soundKnock;
    [SerializeField] public AudioCue p_soundFlying;
    [SerializeField] public AudioCue p_soundStartKnocking;
    [SerializeField] public AudioCue p_soundKnocking;
    [SerializeField] public AudioCue p_soundDizzy;
    [SerializeField] public AudioCue p_soundMinigame;

    [SerializeField] private CharacterAnimation pHead;
    /// <summary>
    /// The array order must match the CharAnim values: idle 0, jump 1, fly 2, stunned 3, then bigjump 4 to sduck 18; none is never played.
    /// </summary>
    [SerializeField] private CharacterAnimation[] pCharacterAnimations;

    private CharAnim pCurrentAnimation;

    private SpriteData[] p_HeadSprites;

    private void Awake()
    {
        for (int i = 0; i < pCharacterAnimations.Length; i++)
        {
            pCharacterAnimations[i].Init();
        }

        pHead.Init();

        SpriteRenderer[] sprites = pHead.root.GetComponentsInChildren<SpriteRenderer>(true);
        p_HeadSprites = new SpriteData[sprites.Length];
        for (int index = 0; index < sprites.Length; index++)
        {
            p_HeadSprites[index] = new SpriteData(sprites[index]);
        }
    }

    /// <summary>
    /// Init only swaps the references and resets to idle. Rig initialization and head sprite
    /// capture happen only in Awake.
    /// </summary>
    public void Init(CharacterAnimation[] characterAnimations, CharacterAnimation head)
    {
        pCharacterAnimations = characterAnimations;
        pHead = head;
        pCurrentAnimation = CharAnim.idle;
    }

    /// <summary>
    /// Health is applied only to the current rig and the head. Other rigs keep their old pieces
    /// until they are played.
    /// </summary>
    public int health
    {
        set
        {
            pCharacterAnimations[(int)pCurrentAnimation].health = value;
            pHead.health = value;
        }
    }

    public void Play(CharAnim animation, int health)
    {
        // The old rig is hidden before the switch. Playing the current animation again hides the
        // rig and then shows it again.
        pCharacterAnimations[(int)pCurrentAnimation].SetActive(false);

        pCurrentAnimation = animation;

        pCharacterAnimations[(int)pCurrentAnimation].SetActive(true);
        pCharacterAnimations[(int)pCurrentAnimation].Play(pHead.root);

        // Health is applied again because the newly shown rig may still show pieces from an
        // earlier health value.
        this.health = health;

    }

    public void PlayLooped(CharAnim animation, int health)
    {
        pCharacterAnimations[(int)pCurrentAnimation].SetActive(false);

        pCurrentAnimation = animation;

        pCharacterAnimations[(int)pCurrentAnimation].SetActive(true);
        pCharacterAnimations[(int)pCurrentAnimation].PayLooped(pHead.root);

        this.health = health;

    }

    public bool AnimIsPlaying(CharAnim anim)
    {
        return pCharacterAnimations[(int)anim].isPlaying;
    }
    
    public void PositionCharacter(Vector3 position)
    {
        pCharacterAnimations[(int)pCurrentAnimation].position = position;
    }

    private void LateUpdate()
    {
        // The head is sorted by the active rig's root, so it keeps the depth of the body it is
        // attached to.
        Vector3 distanceVector = pCharacterAnimations[(int)pCurrentAnimation].position - Billboard.s_CameraPosition;
        float distance = Vector3.Dot(distanceVector, Billboard.s_CameraView) * 100;
        
        int depth = 32767 - (int)distance;

        for( int index = 0; index < p_HeadSprites.Length; index++ )
        {
            p_HeadSprites[index].Sort(depth);
        }
    }
}

[System.Serializable]
public class CharacterAnimation
{
    [SerializeField] private GameObject pRoot;
    [SerializeField] private GameObject pHeadObject;
    [SerializeField] private GameObject[] pHelmetObjects;
    [SerializeField] private GameObject[] pHealthObject1;
    [SerializeField] private GameObject[] pHealthObject2;
    [SerializeField] private GameObject[] pHealthObject3;

    private Animation pRootAnimaton;
    private Transform pRootTransform;

    /// <summary>
    /// Instances come only from Create or from Unity serialization.
    /// </summary>
    private CharacterAnimation()
    {

    }

    /// <summary>
    /// Only the first head object is kept, and an empty list gives a rig with no head slot. The
    /// lists are copied into arrays.
    /// </summary>
    public static CharacterAnimation Create(GameObject root, System.Collections.Generic.List<GameObject> headObjects, System.Collections.Generic.List<GameObject> helmetObjects, System.Collections.Generic.List<GameObject> healthObject1, System.Collections.Generic.List<GameObject> healthObject2, System.Collections.Generic.List<GameObject> healthObject3)
    {
        return new CharacterAnimation()
        {
            pRoot = root,
            pHeadObject = headObjects.Count > 0 ? headObjects[0] : null,
            pHelmetObjects = helmetObjects.ToArray(),
            pHealthObject1 = healthObject1.ToArray(),
            pHealthObject2 = healthObject2.ToArray(),
            pHealthObject3 = healthObject3.ToArray(),
        };
    }

    public void Init()
    {
        pRootAnimaton = pRoot.GetComponent<Animation>();
        // Turning off automatic play keeps the clip from starting when the root is activated
        // before Play.
        pRootAnimaton.playAutomatically = false;

        pRootTransform = pRoot.transform;
    }

    public GameObject root
    {
        get { return pRoot; }
    }

    /// <summary>
    /// Each group is shown when health is above its threshold (helmet 0, then 1, 2, 3). Health 2
    /// shows the helmet and group 1 and hides groups 2 and 3. Health 0 or less hides them all.
    /// </summary>
    public int health
    {
        set
        {
            for( int index = 0; index < pHelmetObjects.Length; index++ )
            {
                pHelmetObjects[index].SetActive( value > 0 );
            }

            for( int index = 0; index < pHealthObject1.Length; index++ )
            {
                pHealthObject1[index].SetActive( value > 1 );
            }

            for( int index = 0; index < pHealthObject2.Length; index++ )
            {
                pHealthObject2[index].SetActive( value > 2 );
            }

            for( int index = 0; index < pHealthObject3.Length; index++ )
            {
                pHealthObject3[index].SetActive( value > 3 );
            }
        }
    }
    
    public bool isPlaying
    {
        get { return pRootAnimaton.isPlaying; }
    }

    public void Play(GameObject head)
    {
        SetHead(head);

        // Stopping first makes Play restart the clip from the beginning, and the wrap mode is set
        // on both the clip and the component.
        pRootAnimaton.Stop();
        pRootAnimaton.clip.wrapMode = WrapMode.Once;
        pRootAnimaton.wrapMode = WrapMode.Once;
        pRootAnimaton.Play();
    }

    public void PayLooped(GameObject head)
    {
        SetHead(head);

        pRootAnimaton.Stop();
        pRootAnimaton.clip.wrapMode = WrapMode.Loop;
        pRootAnimaton.wrapMode = WrapMode.Loop;
        pRootAnimaton.Play();
    }

    public void SetActive(bool value)
    {
        pRoot.SetActive(value);
    }

    /// <summary>
    /// The shared head moves to whichever rig is played. A rig with no head slot hides the head
    /// instead.
    /// </summary>
    private void SetHead(GameObject head)
    {
        if(pHeadObject)
        {
            head.transform.parent = pHeadObject.transform;
            // Resetting the local transform after reparenting puts the head exactly on the slot,
            // whatever its old world position was.
            head.transform.localPosition = Vector3.zero;
            head.transform.localRotation = Quaternion.identity;
            head.transform.localScale = Vector3.one;
            head.SetActive(true);
        }
        else
        {
            head.SetActive(false);
        }
    }

    public Vector3 position
    {
        set { pRootTransform.position = value; }
        get { return pRootTransform.position; }
    }
}
