 /*
  * Keeps one piece of a branching track as a node in a linked tree and manages everything placed
  * on it. Place works out the piece's world pose from the exit of the piece before it, Reposition
  * pushes a pose change down to every later piece, and BreakLinks detaches the piece from both
  * sides. InstanciateRange and InstanciateRangeOne walk the tree and create the model of each
  * piece near the camera. Creating a model also takes coins, barriers, power-ups and enemy carts
  * from shared pools and spreads them at random along the piece's paths. Every pooled object on
  * the piece sits in one list, which the collision and magnet methods walk and DestroyModel
  * returns to its pools, so Place must run before any model is created.
  */
 using System.Collections.Generic;
using UnityEngine;
using System;
using EvneDor.MiderelTrollRace.StoreItems;

public class MapPiece
{
     /// <summary>
     /// Created once by the static constructor and shared by every MapPiece instance.
     /// </summary>
     private static GameObject ps_SharedGameObject;

    // ------------------------------------------------------------------------
    public    int             numExits    {   get { return m_Next.Count;  }   }

    // ------------------------------------------------------------------------
    public    MapPiece        prev        {   get { return m_Prev;        }   }

    // ------------------------------------------------------------------------
    public    Piece           piece       {   get { return m_Piece;       }   }
    
    // ------------------------------------------------------------------------
    public    Vector3         position    {   get { return m_WorldPosition;}  }
    
    // ------------------------------------------------------------------------
    public    Quaternion      rotation    {   get { return m_WorldRotation;}  }
    
    // ------------------------------------------------------------------------
    public    bool            isStraight
    {
        get
        {
            // Only exit 0 is tested, and a turn of under 5 degrees still counts as straight. A
            // piece whose first exit turns 90 degrees returns false even if another exit runs
            // straight on.
            if (Quaternion.Angle(Quaternion.identity, m_Piece.m_name.m_exits[0].m_rotation) < 5f)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Pieces attached after this one, in the order Place was called on them, not in exit order.
    /// GetNext(0) and FindEnd therefore follow whichever follower was placed first.
    /// </summary>
    private List<MapPiece> m_Next;
    /// <summary>
    /// Piece this one hangs from; null marks a root, which sits at the world origin.
    /// </summary>
    private MapPiece m_Prev;
    /// <summary>
    /// Exit of the previous piece this one is attached to. It is kept so that Reposition can
    /// rebuild the pose from the same exit.
    /// </summary>
    private int m_ExitIndex;
    /// <summary>
    /// Layout data: exits, paths, prefabs and object pools come from its m_name, and the random
    /// decks come from the piece itself.
    /// </summary>
    private Piece m_Piece;

    /// <summary>
    /// Pose of this piece's start, derived from the chain of previous pieces rather than stored in
    /// the layout.
    /// </summary>
    private Vector3 m_WorldPosition;
    private Quaternion m_WorldRotation;

    // ------------------------------------------------------------------------
    public MapPiece()
    {
        // A capacity of 2 covers a piece with one or two branches without growing the list.
        m_Next          = new List<MapPiece>(2);
        m_Prev          = null;
        m_ExitIndex     = 0;
        m_Piece         = null;
        m_WorldPosition = Vector3.zero;
        m_WorldRotation = Quaternion.identity;
        
        m_TrackModel    = null;
        m_DecorationModel = null;
        // AddTrackObject warns when the list grows past this starting capacity of 100, so this
        // number sets that warning threshold.
        m_trackObjects  = new List<MiderelObjectRuntime>(100);
    }

    // ------------------------------------------------------------------------
    static MapPiece()
    {
        // A static constructor runs once, before the first MapPiece is created or its static
        // members are used, so a single scene object exists for all pieces.
        ps_SharedGameObject = new GameObject("MapPiece Shared");
        // Keeps the shared object out of the editor's hierarchy view while it stays in the scene.
        ps_SharedGameObject.hideFlags = HideFlags.HideInHierarchy;
    }
    
    // ------------------------------------------------------------------------
    public void Place(MapPiece prev, Piece piece, int exitIndex = 0)
    {
        // Only this list is emptied; former followers keep their own m_Prev, and BreakLinks is the
        // call that clears both sides.
        m_Next.Clear();
        m_Prev = prev;
        m_ExitIndex = exitIndex;
        m_Piece = piece;
        
        if (prev == null)
        {
            // A root always starts at the origin with no rotation, whatever it was before.
            m_WorldPosition = Vector3.zero;
            m_WorldRotation = Quaternion.identity;
        }
        else
        {
            // The exit offset is in the previous piece's local space, so it is rotated before it
            // is added. If the previous piece is at the origin, turned 90 degrees about Y, and the
            // exit is at (0,0,20), this piece starts at (20,0,0). exitIndex must be a valid index
            // into the previous piece's exits.
            m_WorldPosition = prev.m_WorldPosition + prev.m_WorldRotation * prev.m_Piece.m_name.m_exits[exitIndex].m_position;
            // Rotations multiply down the chain, so every turn taken by earlier pieces carries
            // into later ones.
            m_WorldRotation = prev.m_WorldRotation * prev.m_Piece.m_name.m_exits[exitIndex].m_rotation;            
            m_WorldRotation = prev.m_WorldRotation * prev.m_Piece.m_name.m_exits[exitIndex].m_rotation;

            // Registering here is what lets Reposition, FindInPath, FindEnd and the range loading
            // reach this piece from the previous one.
            prev.m_Next.Add(this);
        }
    }

    // ------------------------------------------------------------------------
    public void Reposition()
    {
        if (m_Prev == null)
        {
            // A root has only its position reset here; its rotation is kept as it was.
            m_WorldPosition = Vector3.zero;
        }
        else
        {
            // Same pose rule as Place, rebuilt from the stored exit index, so this must run after
            // any change to the previous piece's pose.
            m_WorldPosition = m_Prev.m_WorldPosition + m_Prev.m_WorldRotation * m_Prev.m_Piece.m_name.m_exits[m_ExitIndex].m_position;
            m_WorldRotation = m_Prev.m_WorldRotation * m_Prev.m_Piece.m_name.m_exits[m_ExitIndex].m_rotation;
        }

        // Pooled track objects are parented to the track model, so moving the model carries them
        // with it.
        if (m_TrackModel != null)
        {
            m_TrackModel.transform.position = m_WorldPosition;
            m_TrackModel.transform.rotation = m_WorldRotation;
        }

        // Uses Unity's object truth test, which is also false for an object that has been
        // destroyed.
        if (m_DecorationModel)
        {
            // The decoration is shifted back by the layout offset in the piece's frame. With
            // offset (0,0,5) and no rotation, it sits 5 units along -Z from the piece start.
            m_DecorationModel.transform.position = m_WorldPosition - m_WorldRotation * m_Piece.m_name.m_offset;
            m_DecorationModel.transform.rotation = m_WorldRotation;
        }

        // Recursion reaches the whole subtree, so one call on a piece moves every piece after it
        // on every branch, and a long chain means deep recursion.
        foreach (MapPiece mp in m_Next)
        {
            mp.Reposition();
        }
    }

    // ------------------------------------------------------------------------
    public void BreakLinks()
    {
        if (m_Prev != null)
        {
            // RemoveAll drops every reference to this piece, including duplicates, from the
            // previous piece's followers.
            m_Prev.m_Next.RemoveAll(p => p == this);
            m_Prev = null;
        }
        foreach (MapPiece mp in m_Next)
        {
            // Only followers that still point back here are detached, so a follower already
            // re-placed elsewhere keeps its new link.
            if (mp.m_Prev == this)
            {
                mp.m_Prev = null;
            }
        }
        m_Next.Clear();

        // Runs after all links are cut, so the helper sees this piece already detached.
        EnemyTrolleyHelper.OnMapPieceRemoved(this);
    }

    // ------------------------------------------------------------------------
    public MapPiece GetNext(int index = 0)
    {
        // An out-of-range index, or any index on a piece with no followers, returns null instead
        // of throwing.
        if (index < 0 || index > m_Next.Count - 1) return null;        
        return m_Next[index];
    }

    // ------------------------------------------------------------------------
    public bool FindInPath(MapPiece p)
    {
        if (p == null) return false;

        // Depth-first over every branch. It finds only pieces strictly after this one, so
        // FindInPath(this) is false on a tree.
        foreach (MapPiece mp in m_Next)
        {
            if (mp == p) return true;
            if (mp.FindInPath(p)) return true;
        }
        return false;
    }

    // ------------------------------------------------------------------------
    public MapPiece FindEnd()
    {
        if (m_Next.Count == 0) return this;
        // Follows only the first follower at each step, so a side branch's end is never returned.
        return m_Next[0].FindEnd();
    }

    // ------------------------------------------------------------------------
    public void DrawGizmos()
    {
        // Draws this piece's layout at its world pose, then recurses, so one call draws the whole
        // subtree.
        m_Piece.m_name.DrawGizmos(m_WorldPosition, m_WorldRotation);

        foreach (MapPiece mp in m_Next)
        {
           mp.DrawGizmos();
        }


        // Draw collectible volumes.
        Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);

        // Slots emptied by pickups are null and are skipped. Objects with zero radius get a fixed
        // green sphere of radius 1, and all others are drawn red at their own radius.
        for (int i = 0; i < m_trackObjects.Count; i++)
        {
            MiderelObjectRuntime tt = m_trackObjects[i];
            if (tt)
            {
                if (tt.radius == 0)
                {
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireSphere(tt.m_TransformCache.position, 1.0f);
                }
                else
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireSphere(tt.m_TransformCache.position, tt.radius);
                }
            }
        }
    }

    /// <summary>
    /// Instanced track prefab. Null means the piece is not loaded, which is how the range loaders
    /// decide whether to build it.
    /// </summary>
    private GameObject m_TrackModel;
    /// <summary>
    /// Cached transform of the track model. Pooled objects are parented to it so they move and
    /// unload with the piece.
    /// </summary>
    public Transform m_TrackModelTransform;
    /// <summary>
    /// Optional overlay model, placed with the layout offset and moved separately by Reposition.
    /// </summary>
    private GameObject m_DecorationModel;
    /// <summary>
    /// Every pooled object placed on this piece. Slots can be null after a pickup or removal, so
    /// every loop over it checks the entry first.
    /// </summary>
    private List<MiderelObjectRuntime> m_trackObjects;

    public void InstanciateTrackPiece()
    {        
        // Returns any previous objects to their pools and destroys old models first, so building
        // twice leaves no duplicates.
        DestroyModel();
        // The model is created at the world pose without a parent, and only Reposition moves it
        // afterwards.
        m_TrackModel = UnityEngine.Object.Instantiate(m_Piece.m_name.m_model, m_WorldPosition, m_WorldRotation) as GameObject;
        m_TrackModelTransform = m_TrackModel.transform;

        if (m_Piece.m_name.m_overlay != null)
        {
            m_DecorationModel = UnityEngine.Object.Instantiate(m_Piece.m_name.m_overlay, m_WorldPosition - m_WorldRotation * m_Piece.m_name.m_offset, m_WorldRotation) as GameObject;
        }

        // Signs are handled only when the prefab has a child named signpost0; signpost1 is looked
        // for only in that case.
        Transform tSignObject0 = m_TrackModel.transform.FindChild("signpost0");
        if (tSignObject0)
        {
            // Runs before Sign0Material and Sign1Material are read, so both signs take whatever
            // those hold after this call.
            Generator.Instance.ChoseNextScenes();
            tSignObject0.GetComponent<Renderer>().material = Generator.Instance.Sign0Material;
            Transform tSignObject1 = m_TrackModel.transform.FindChild("signpost1");
            if (tSignObject1)
            {
                tSignObject1.GetComponent<Renderer>().material = Generator.Instance.Sign1Material;
            }
        }

        // Only branching pieces are scanned. Every child tagged ScyllaMarker, including the root
        // itself since GetComponentsInChildren returns it too, gets a pooled wall object at its
        // position.
        if (numExits > 1)
        {
            Transform[] children = m_TrackModel.GetComponentsInChildren<Transform>();

            for (int i = 0; i < children.Length; i++)
            {
                if (children[i].CompareTag("ScyllaMarker"))
                {
                    MiderelObjectRuntime ScyllaObject = Generator.Instance.m_Wall.pool.Pop();
                    ScyllaObject.m_TransformCache.parent = m_TrackModelTransform;
                    ScyllaObject.m_TransformCache.position = children[i].position;

                    AddTrackObject(ScyllaObject);
                }
            }
        }

        // The piece's m_tracks deck is filled first, then each extra deck, and every deck rolls
        // its own random picks.
        InstanciateTrackObjects( m_Piece.m_tracks );

        for ( int i=0; i<m_Piece.m_decks.Length; ++i )
        {
            InstanciateTrackObjects( m_Piece.m_decks[i] );
        }
    }
/// <summary>
/// Picks entries from one deck and places each as pooled objects along one of the piece's paths,
/// using a traveler to find positions. The integer form of Random.Range excludes its maximum, hence
/// the +1 below: pickA 1 and pickB 3 yield a count of 1, 2 or 3. The count is then clamped to the
/// deck size.
/// </summary>
private void InstanciateTrackObjects( Deck deck )
{
        int count = UnityEngine.Random.Range(deck.m_pickA, deck.m_pickB + 1);
        count = Mathf.Min(count, deck.m_deckObjects.Length);
        // The deck is shuffled only when a subset is taken; when every entry is used, the order is
        // left as authored.
        if (count != deck.m_deckObjects.Length)
        {
            // Swaps in place in the deck's own array, so the shuffled order stays in the deck for
            // later calls. Since r runs from 0 to k, each element at k is swapped with itself or
            // an earlier one.
            for (int k = deck.m_deckObjects.Length - 1; k > 0; --k)
            {
                int r = UnityEngine.Random.Range(0, k + 1);

                DeckObject temp = deck.m_deckObjects[k];
                deck.m_deckObjects[k] = deck.m_deckObjects[r];
                deck.m_deckObjects[r] = temp;
            }
        }
        // After the shuffle, the first count entries are the ones tried.
        for (int i = 0; i < count; ++i)
        {
            DeckObject deckObject = deck.m_deckObjects[i];

            // The float form of Random.Range includes both ends, so a chance of 1 always places
            // and a chance of 0.25 skips about three times in four.
            if (UnityEngine.Random.Range(0.0f, 1.0f) > deckObject.m_chance)
            {
                continue;
            }

            float at = deckObject.m_at1;
            // Each entry has two possible spots along its path, chosen with even odds.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                at = deckObject.m_at2;
            }

            TrackPath path = m_Piece.m_name.m_paths[deckObject.m_trackIndex];
            SceneTraveler traveler = new SceneTraveler(this, deckObject.m_trackIndex);
            // The spot is a fraction of the path length: a path 40 long with at 0.25 starts the
            // traveler 10 units in. The rows below keep placing only while Advance returns zero.
            float a = traveler.Advance(path.m_length * at);

            switch (deckObject.m_type)
            {
                case DeckObjectType.GoldMedium:
                    {
                        // Scales 0 to 1 as challenge goes from 5 to 20 and is clamped outside that
                        // range. A challenge of 12.5 gives X2 0.5 and a per-coin share of
                        // (0.25+0.5)/2 = 0.375.
                        float X2 = Mathf.Clamp((Generator.Instance.challenge - 5.0f) / (20.0f - 5.0f), 0.0f, 1.0f);
                        float X2PerCollectible = (X2 * X2 + X2) / 2.0f;
                        // Each coin adds the share, and a positive sum buys a double coin and pays
                        // 1 back. With 0.375 the sum runs 0.375, -0.25, 0.125, -0.5, -0.125, 0.25,
                        // so coins 1, 3 and 6 are double. A share of 0 gives only plain coins, and
                        // a share of 1 gives only double ones.
                        float Accum2 = 0.0f;

                        // A row holds at most 8 coins 2.8 apart, spanning 19.6 units, and stops
                        // early when the traveler reports a nonzero result.
                        int max = 8;
                        if (deckObject.m_side == Side.middle)
                        {
                            do
                            {
                                Accum2 += X2PerCollectible;

                                MiderelObjectRuntime coin = null;
                                if (Accum2 > 0)
                                {
                                    coin = Generator.Instance.m_CoinX2.pool.Pop();
                                    Accum2--;
                                }
                                else
                                {
                                    coin = Generator.Instance.m_Coin.pool.Pop();
                                }

                                coin.m_TransformCache.parent = m_TrackModelTransform;
                                coin.m_TransformCache.position = traveler.position;
                                // Faces the coin back along the path, against the traveler's
                                // tangent.
                                coin.m_TransformCache.rotation = Quaternion.LookRotation(-traveler.tangent, Vector3.up);
                                AddTrackObject(coin);
                                max--;
                                a = traveler.Advance(2.8f);
                            } while (max > 0 && a == 0.0f);
                        }
                        else
                        {
                            // Side rows sit 2 units off the path, left positive and right
                            // negative, along the coin's own right axis.
                            float side = ((deckObject.m_side == Side.left) ? 2.0f : -2.0f);
                            do
                            {
                                Accum2 += X2PerCollectible;

                                MiderelObjectRuntime coin = null;
                                if (Accum2 > 0)
                                {
                                    coin = Generator.Instance.m_CoinX2.pool.Pop();
                                    Accum2--;
                                }
                                else
                                {
                                    coin = Generator.Instance.m_Coin.pool.Pop();
                                }

                                coin.m_TransformCache.parent = m_TrackModelTransform;
                                coin.m_TransformCache.position = traveler.position;
                                coin.m_TransformCache.rotation = Quaternion.LookRotation(-traveler.tangent, Vector3.up);
                                // The offset uses the coin's right axis, so it must come after the
                                // rotation is set.
                                coin.m_TransformCache.position = coin.m_TransformCache.position + coin.m_TransformCache.right * side;
                                AddTrackObject(coin);
                                max--;
                                a = traveler.Advance(2.8f);
                            } while (max > 0 && a == 0.0f);
                        }

                        break;
                    }
                case DeckObjectType.GoldLong:
                    {
                        float X2 = Mathf.Clamp((Generator.Instance.challenge - 5.0f) / (20.0f - 5.0f), 0.0f, 1.0f);
                        float X2PerCollectible = (X2 * X2 + X2) / 2.0f;
                        float Accum2 = 0.0f;
                        // Same as the medium row but with up to 12 coins, spanning 30.8 units.
                        int max = 8 + 4;
                        if (deckObject.m_side == Side.middle)
                        {
                            do
                            {
                                Accum2 = Accum2 + X2PerCollectible;
                                MiderelObjectRuntime coin = null;
                                if (Accum2 > 0)
                                {
                                    coin = Generator.Instance.m_CoinX2.pool.Pop();
                                    Accum2--;
                                }
                                else
                                {
                                    coin = Generator.Instance.m_Coin.pool.Pop();
                                }

                                coin.m_TransformCache.parent = m_TrackModelTransform;
                                coin.m_TransformCache.position = traveler.position;
                                coin.m_TransformCache.rotation = Quaternion.LookRotation(-traveler.tangent, Vector3.up);
                                AddTrackObject(coin);
                                max--;
                                a = traveler.Advance(2.8f);
                            } while (max > 0 && a == 0.0f);
                        }
                        else
                        {
                            float side = ((deckObject.m_side == Side.left) ? 2.0f : -2.0f);
                            do
                            {
                                Accum2 = Accum2 + X2PerCollectible;
                                MiderelObjectRuntime coin = null;
                                if (Accum2 > 0)
                                {
                                    coin = Generator.Instance.m_CoinX2.pool.Pop();
                                    Accum2--;
                                }
                                else
                                {
                                    coin = Generator.Instance.m_Coin.pool.Pop();
                                }

                                coin.m_TransformCache.parent = m_TrackModelTransform;
                                coin.m_TransformCache.position = traveler.position;
                                coin.m_TransformCache.rotation = Quaternion.LookRotation(-traveler.tangent, Vector3.up);
                                coin.m_TransformCache.position = coin.m_TransformCache.position + coin.m_TransformCache.right * side;
                                // Only side coins in long rows get a tilt value; medium rows set
                                // none.
                                coin.SetTiltValue(Side.middle);
                                AddTrackObject(coin);
                                max--;
                                a = traveler.Advance(2.8f);
                            } while (max > 0 && a == 0.0f);
                        }

                        break;
                    }
                case DeckObjectType.Barrier:
                    {
                        // Barriers come from the piece's own pools, and local coordinates are used
                        // because the object is parented to the track model first.
                        MiderelObjectRuntime obstacle = m_Piece.m_name.m_barrier.pool.Pop();
                        obstacle.m_TransformCache.parent = m_TrackModelTransform;
                        obstacle.m_TransformCache.localPosition = traveler.localPosition;
                        obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(-traveler.localTangent);
                        AddTrackObject(obstacle);
                        break;
                    }
                case DeckObjectType.BarrierHigh:
                    {
                        MiderelObjectRuntime obstacle = m_Piece.m_name.m_barrierHigh.pool.Pop();
                        obstacle.m_TransformCache.parent = m_TrackModelTransform;
                        obstacle.m_TransformCache.localPosition = traveler.localPosition;

                        // When the prefab asks for it and the entry sits on the last path, the
                        // barrier faces forward, is mirrored on Z and tilts right. Every other
                        // high barrier faces back with normal scale and tilts left.
                        if (m_Piece.m_name.m_barrierHigh.m_FlipOnEdges && deckObject.m_trackIndex == m_Piece.m_name.m_paths.Length - 1)
                        {
                            obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(traveler.localTangent);
                            obstacle.m_TransformCache.localScale = new Vector3(1.0f, 1.0f, -1.0f);
                            obstacle.SetTiltValue(Side.right);
                        }
                        else
                        {
                            obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(-traveler.localTangent);
                            obstacle.m_TransformCache.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                            obstacle.SetTiltValue(Side.left);
                        }
                        AddTrackObject(obstacle);
                        break;
                    }
                case DeckObjectType.BarrierLow:
                    {
                        MiderelObjectRuntime obstacle = m_Piece.m_name.m_barrierLow.pool.Pop();
                        obstacle.SetTiltValue(Side.middle);
                        obstacle.m_TransformCache.parent = m_TrackModelTransform;
                        obstacle.m_TransformCache.localPosition = traveler.localPosition;
                        if (m_Piece.m_name.m_barrierLow.m_RandomFlip && UnityEngine.Random.Range(0, 2) == 1)
                        {
                            obstacle.m_TransformCache.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
                        }
                        else
                        {
                            obstacle.m_TransformCache.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        }

                        obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(-traveler.localTangent);
                        AddTrackObject(obstacle);
                        break;
                    }
                case DeckObjectType.GoldSack:
                    {
                        MiderelObjectRuntime obstacle = m_Piece.m_name.m_sack.pool.Pop();
                        obstacle.m_TransformCache.parent = m_TrackModelTransform;
                        obstacle.m_TransformCache.localPosition = traveler.localPosition;

                        // The same last-path rule as high barriers, but sacks are only turned, not
                        // mirrored or tilted.
                        if (m_Piece.m_name.m_sack.m_FlipOnEdges && deckObject.m_trackIndex == m_Piece.m_name.m_paths.Length - 1)
                        {
                            obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(traveler.localTangent);
                        }
                        else
                        {
                            obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(-traveler.localTangent);
                        }

                        // Switches on every child after the first; the first child is left in
                        // whatever state it came from the pool.
                        for (int childIndex = 1; childIndex < obstacle.m_TransformCache.childCount; ++childIndex)
                        {
                            obstacle.m_TransformCache.GetChild(childIndex).gameObject.SetActive(true);
                        }

                        AddTrackObject(obstacle);
                        break;
                    }
                case DeckObjectType.Puddle:
                    {
                        MiderelObjectRuntime obstacle = m_Piece.m_name.m_puddle.pool.Pop();
                        obstacle.m_TransformCache.parent = m_TrackModelTransform;
                        obstacle.m_TransformCache.localPosition = traveler.localPosition;

                        obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(-traveler.localTangent);
                        // Puddles are marked through this flag rather than by a separate type on
                        // the runtime object.
                        obstacle.IsPuddle = true;
                        AddTrackObject(obstacle);
                        break;
                    }
                case DeckObjectType.Train:
                    {
                        MiderelObjectRuntime obstacle = m_Piece.m_name.m_trainType.pool.Pop();
                        // A spot at exactly 0, or at 1 or beyond, is moved 0.01 inward so the
                        // traveler stays inside the path before it is handed to the train.
                        if (at == 0.0f)
                        {
                            traveler.Advance(0.01f);
                        }
                        if (at >= 1.0f)
                        {
                            traveler.Advance(-0.01f);
                        }
                        obstacle.m_TransformCache.parent = m_TrackModelTransform;
                        obstacle.m_TransformCache.localPosition = traveler.localPosition;
                        obstacle.m_TransformCache.localRotation = Quaternion.LookRotation(-traveler.localTangent);
                        // Receives the traveler as positioned, after any end adjustment.
                        obstacle.SetMovingTowardsMiderel(traveler);
                        AddTrackObject(obstacle);
                        break;
                    }
                case DeckObjectType.BlockadeMedium:
                    {
                        // Blockade rows start 2 units past the chosen spot and hold up to 7 pieces
                        // 4 units apart.
                        traveler.Advance(2.0f);
                        int max = 7;
                        if (deckObject.m_side == Side.middle)
                        {
                            do
                            {
                                MiderelObjectRuntime blockade = m_Piece.m_name.m_blockade.pool.Pop();
                                blockade.m_TransformCache.parent = m_TrackModelTransform;
                                blockade.m_TransformCache.position = traveler.position;
                                blockade.m_TransformCache.rotation = Quaternion.LookRotation(-traveler.tangent);
                                AddTrackObject(blockade);
                                max--;
                                a = traveler.Advance(4.0f);
                            } while (max > 0 && a == 0.0f);
                        }
                        else
                        {
                            // Side blockades sit 0.75 units off the path and tilt toward the side
                            // named by the deck entry.
                            float side = ((deckObject.m_side == Side.left) ? 0.75f : -0.75f);
                            do
                            {
                                MiderelObjectRuntime blockade = m_Piece.m_name.m_blockade.pool.Pop();
                                blockade.m_TransformCache.parent = m_TrackModelTransform;
                                blockade.m_TransformCache.position = traveler.position;
                                blockade.m_TransformCache.rotation = Quaternion.LookRotation(-traveler.tangent);
                                blockade.m_TransformCache.position = blockade.m_TransformCache.position + blockade.m_TransformCache.right * side;
                                blockade.SetTiltValue(deckObject.m_side);
                                AddTrackObject(blockade);
                                max--;
                                a = traveler.Advance(4.0f);
                            } while (max > 0 && a == 0.0f);
                        }
                        break;
                    }
                case DeckObjectType.Trolley:
                    {
                        // Uses the same end adjustment as trains. Carts from decks are not
                        // activated at once and may carry gold.
                        if (at == 0.0f)
                        {
                            traveler.Advance(0.01f);
                        }
                        if (at >= 1.0f)
                        {
                            traveler.Advance(-0.01f);
                        }

                        SpawnEnemyTrolley(traveler, false, true);
                        break;
                    }
                case DeckObjectType.Wall:
                    {
                        MiderelObjectRuntime wall = Generator.Instance.m_Wall.pool.Pop();
                        wall.m_TransformCache.parent = m_TrackModelTransform;
                        wall.m_TransformCache.localPosition = traveler.localPosition;
                        wall.m_TransformCache.localRotation = Quaternion.LookRotation(-traveler.localTangent);
                        AddTrackObject(wall);
                        break;
                    }
                case DeckObjectType.PowerUp:
                    {
                        // Nothing spawns until powerupTime reaches 17. The pick below resets it to
                        // zero, so later power-up entries wait until it is 17 again.
                        if( Generator.Instance.powerupTime  < Generator.MIN_POWERUP_TIME )
                        {
                            break;
                        }

                        // Repeating an entry in this list is what weights it. Outside summer, with
                        // the daily unfinished, fewer than 250 witch tokens and no optional
                        // pickups, the list is 4 + 1 + 40 + 6 + 1 = 52 long, so a daily token
                        // comes up 40 times in 52.
                        List<PickupsEnum> pickupChoices = new List<PickupsEnum>();
                        if (!Generator.Instance.summerPlaying)
                        {
                            pickupChoices.Add(PickupsEnum.JumpWheels);
                            pickupChoices.Add(PickupsEnum.JumpWheels);
                            pickupChoices.Add(PickupsEnum.JumpWheels);
                            pickupChoices.Add(PickupsEnum.JumpWheels);
                            pickupChoices.Add(PickupsEnum.MiniRocket);
                        }
                        if (!User.Instance.DidCompleteDaily(User.Instance.CurrentDailyIndex()))
                        {
                            PickupsEnum current = PickupsEnum.Null;
                            // The token defaults to the first one; collecting Rit moves it to the
                            // second and Rut to the third, and Rut wins because it is checked
                            // last.
                            if (User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rit))
                            {
                                current = PickupsEnum.DailyToken2;
                            } 
                            if (User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rut))
                            {
                                current = PickupsEnum.DailyToken3;
                            }
                            if (current == PickupsEnum.Null)
                            {
                                current = PickupsEnum.DailyToken1;
                            }
                            
                            for (int tokenIndex = 0; tokenIndex < 40; tokenIndex++)
                            {
                                pickupChoices.Add(current);
                            }
                        }
                        if (User.Instance.NumWitchTokens < 250)
                        {
                            for (int witchIndex = 0; witchIndex < 6; witchIndex++)
                            {
                                pickupChoices.Add(PickupsEnum.WitchToken);
                            }
                        }
                        pickupChoices.Add(PickupsEnum.WheelToken);
                        // Magnet and juice join the list only when the upgrade exists and its
                        // value is above zero.
                        if (User.Instance.GetCurrentUpgrade<GoldMagnetUpgrade>() != null && User.Instance.GetCurrentUpgrade<GoldMagnetUpgrade>().Value > 0.0)
                        {
                            pickupChoices.Add(PickupsEnum.Magnet);
                        }
                        if (User.Instance.HasMysteryBoxUnlocked())
                        {
                            pickupChoices.Add(PickupsEnum.MysteryBox);
                        }
                        if (User.Instance.GetCurrentUpgrade<TrollJuiceUpgrade>() != null && User.Instance.GetCurrentUpgrade<TrollJuiceUpgrade>().Value > 0.0)
                        {
                            pickupChoices.Add(PickupsEnum.TrollJuice);
                        }
                        // WheelToken is always added, so the list is never empty and the index is
                        // always valid.
                        PickupsEnum type = pickupChoices[UnityEngine.Random.Range(0, pickupChoices.Count)];
                        // The timer is reset even when the chosen token turns out to be collected
                        // and nothing is placed.
                        Generator.Instance.powerupTime = 0.0f;

                        MiderelObjectRuntime pickup = null;
                        switch ( type )
                        {
                            case PickupsEnum.DailyToken1:
                            {
                                // A token already collected pops nothing, leaving pickup null.
                                if (User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rit) == false)
                                {
                                    // The car-icon setting chooses between two pool sets for the
                                    // same token.
                                    if (User.Instance.UsingCarIcons)
                                    {
                                        pickup = Generator.Instance.m_PowerUpCar1Token.pool.Pop();
                                    }
                                    else
                                    {
                                        pickup = Generator.Instance.m_PowerUpRitToken.pool.Pop();
                                    }
                                }
                            }
                            break;
                            case PickupsEnum.DailyToken2:
                            {
                                if (User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rut) == false)
                                {
                                    if (User.Instance.UsingCarIcons)
                                    {
                                        pickup = Generator.Instance.m_PowerUpCar2Token.pool.Pop();
                                    }
                                    else
                                    {
                                        pickup = Generator.Instance.m_PowerUpRutToken.pool.Pop();
                                    }
                                }
                            }
                            break;
                            case PickupsEnum.DailyToken3:
                            {
                                if (User.Instance.HasCollectedToken(DailyChallenge.TokenType.Rat) == false)
                                {
                                    if (User.Instance.UsingCarIcons)
                                    {
                                        pickup = Generator.Instance.m_PowerUpCar3Token.pool.Pop();
                                    }
                                    else
                                    {
                                        pickup = Generator.Instance.m_PowerUpRatToken.pool.Pop();
                                    }
                                }
                            }
                            break;
                            case PickupsEnum.WitchToken:
                            {
                                pickup = Generator.Instance.m_PowerUpWitchToken.pool.Pop();
                            }
                            break;
                            case PickupsEnum.WheelToken:
                            {
                                pickup = Generator.Instance.m_PowerUpWheelToken.pool.Pop();
                            }
                            break;                    
                            case PickupsEnum.Helmet:
                            {
                                pickup = Generator.Instance.m_PowerUpHelmet.pool.Pop();
                            }
                            break;
                            case PickupsEnum.JumpWheels:
                            {
                                pickup = Generator.Instance.m_PowerUpJumpWheels.pool.Pop();				    
                            }
                            break;
                            case PickupsEnum.Magnet:
                            {
                                pickup = Generator.Instance.m_PowerUpMagnet.pool.Pop();	                
                            }
                            break;
                            case PickupsEnum.MiniRocket:
                            {
                                pickup = Generator.Instance.m_PowerUpRocket.pool.Pop();
                            }
                            break;                        
                            case PickupsEnum.MysteryBox:
                            {
                                pickup = Generator.Instance.m_PowerUpMysteryBox.pool.Pop();
                            }
                                break;
                            case PickupsEnum.TrollJuice:
                            {
                                pickup = Generator.Instance.m_PowerUpTrollJuice.pool.Pop();
                            }
                            break;
                        }
                        
                        // The null check covers token picks that popped nothing. Power-ups get a
                        // position only and keep whatever rotation they had.
                        if (pickup != null)
                        {
                            pickup.m_TransformCache.parent = m_TrackModelTransform;
                            pickup.m_TransformCache.localPosition = traveler.localPosition;
                            AddTrackObject(pickup);
                        }
                        
                        break;
                    }                
                case DeckObjectType.Tutorial:
                    {
                        MiderelObjectRuntime pickup = Generator.Instance.m_Tutorial.pool.Pop();
                        pickup.SetTiltValue(Side.middle);
                        pickup.m_TransformCache.parent = m_TrackModelTransform;
                        pickup.m_TransformCache.localPosition = traveler.localPosition;
                        // Tutorial prompts take their animation and text from the deck entry.
                        pickup.m_animation = deckObject.Animation;
                        pickup.m_text = deckObject.Text;
                        AddTrackObject(pickup);
                        break;
                    }
					case DeckObjectType.TutorialHelmet:
					{
						// continue here applies to the outer loop, so the entry is skipped and the
						// next deck entry is tried.
						if (User.Instance.TutorialHelmetCollected)
						{
							continue;
						}
						MiderelObjectRuntime pooledObject = Generator.Instance.m_TutorialHelmet.pool.Pop();
						pooledObject.SetTiltValue(Side.middle);
						pooledObject.m_TransformCache.parent = m_TrackModelTransform;
						pooledObject.m_TransformCache.localPosition = traveler.localPosition;
						AddTrackObject(pooledObject);
						break;
					}
                default:
                    {
                        // An unhandled type is logged and skipped, and the remaining entries are
                        // still placed.
                        Debug.LogWarning("Tried to spawn unrecognised track object type " + deckObject.m_type);
                        break;
                    }
            }
        }
    }
    // ------------------------------------------------------------------------
    public void SpawnEnemyTrolley(SceneTraveler lAtTraveller, bool lAutoActivate, bool lHadGold)
    {
        MiderelObjectRuntime newEnemy = null;
        MiderelObjectPool pool = null;
        // Defaults when no pool matches below: speed 2 and no gold.
        int defaultSpeed = 2;
        int defaultGold = 0;

        // The tutorial always uses the base Elcroco pool and keeps the default speed and no gold.
        if (Generator.Instance.onTutorial)
        {
            pool = Generator.Instance.m_Elcroco.pool;
        }
        else
        {
            // The randomizer picks a pool by challenge. Integer gold ranges exclude the maximum,
            // so Elcroco gets 1 to 5, Doncroco 1 to 10 and Scylla 1 to 15.
            pool = Generator.Instance.TrolleyRandomizer.Get(Generator.Instance.challenge);

            if (Generator.Instance.CurrentWorld == WorldsEnum.summer)
            {
                // In summer each base pool is swapped for its surf variant. Once swapped, the pool
                // no longer equals any later base pool, so only one branch applies.
                if (pool == Generator.Instance.m_Elcroco.pool)
                {
                    pool = Generator.Instance.m_ElcrocoSurf.pool;
                    defaultSpeed = 2;
                    defaultGold = UnityEngine.Random.Range(1, 6);
                }
                if (pool == Generator.Instance.m_Doncroco.pool)
                {
                    pool = Generator.Instance.m_DoncrocoSurf.pool;
                    defaultSpeed = 3;
                    defaultGold = UnityEngine.Random.Range(1, 11);
                }
                if (pool == Generator.Instance.m_Scylla.pool)
                {
                    pool = Generator.Instance.m_ScyllaSurf.pool;
                    defaultSpeed = 3;
                    defaultGold = UnityEngine.Random.Range(1, 16);
                }
            }
            else
            {
                if (pool == Generator.Instance.m_Elcroco.pool)
                {
                    defaultSpeed = 2;
                    defaultGold = UnityEngine.Random.Range(1, 6);
                }
                if (pool == Generator.Instance.m_Doncroco.pool)
                {
                    defaultSpeed = 3;
                    defaultGold = UnityEngine.Random.Range(1, 10 + 1);
                }
                if (pool == Generator.Instance.m_Scylla.pool)
                {
                    // Outside summer Scylla moves at 4, against 3 for its summer variant.
                    defaultSpeed = 4;
                    defaultGold = UnityEngine.Random.Range(1, 16);
                }
            }
        }

        if (pool != null)
        {
            // Gold is rolled first and zeroed afterwards, so the random sequence is the same
            // whether or not the cart carries gold.
            if (lHadGold == false)
            {
                defaultGold = 0;
            }

            newEnemy = pool.Pop();
            // Carts are parented to the shared container, not the track model, and are never added
            // to m_trackObjects, so DestroyModel does not return them.
            newEnemy.m_TransformCache.parent = Generator.Instance.ActiveCrocoContainer;
            newEnemy.m_TransformCache.position = lAtTraveller.position;
            newEnemy.m_TransformCache.rotation = Quaternion.LookRotation(-lAtTraveller.tangent);
            IronRammerUpgrade upgrade = User.Instance.GetCurrentUpgrade<IronRammerUpgrade>();
            if (upgrade != null)
            {
                // The upgrade level lowers speed with a floor of 1: speed 4 at level 2 gives 2,
                // and speed 2 at level 5 gives 1.
                defaultSpeed = Mathf.Max(1, defaultSpeed - upgrade.Level);
            }
            newEnemy.SetMovingWithMiderel(lAtTraveller, defaultSpeed, defaultGold);
            EnemyTrolleyHelper.AddActive(newEnemy);
            if (lAutoActivate)
            {
                // Activation is checked only on request; carts from decks pass false and wait for
                // the helper's own checks.
                EnemyTrolleyHelper.CheckForActivations();
            }
        }
        else
        {
            Debug.LogWarning("Failed to select random pool, ended up with a null pool.");
        }
    }

    // ------------------------------------------------------------------------
    public void AddTrackObject(MiderelObjectRuntime pooledTrackObject)
    {
        // Growth past the starting capacity shows that more objects were placed than expected. The
        // warning changes nothing, and the object is still added.
        int oldCapacity = m_trackObjects.Capacity;
        m_trackObjects.Add(pooledTrackObject);
        if (m_trackObjects.Capacity > oldCapacity)
        {
            Debug.LogWarning(@"Runtime track object pool for map piece was not large enough, allocation occurred: " + pooledTrackObject.name);
        }
    }

    // ------------------------------------------------------------------------
    public void InstanciateRange(Vector3 cameraPosition, float rangeSqur)
    {
        // Loading stops at the first piece out of range on each branch, so pieces beyond it are
        // not loaded even if they curve back near the camera. The range is squared: 10000 means
        // 100 units.
        if ((m_WorldPosition - cameraPosition).sqrMagnitude < rangeSqur)
        {
            if (m_TrackModel == null)
            {
                InstanciateTrackPiece();
            }

            // Followers are visited even when this piece was already loaded, so one call can load
            // many pieces.
            for (int i = 0; i < m_Next.Count; i++)
            {
                MapPiece mp = m_Next[i];
                mp.InstanciateRange(cameraPosition, rangeSqur);
            }
        }
    }

    // ------------------------------------------------------------------------
    public void InstanciateRangeOne(Vector3 cameraPosition, float rangeSqur)
    {
        // Builds at most one new model per branch per call. A missing model is built and the walk
        // stops there; otherwise it goes on to the followers, spreading loading over repeated
        // calls.
        if ((m_WorldPosition - cameraPosition).sqrMagnitude < rangeSqur)
        {
            if (m_TrackModel == null)
            {
                InstanciateTrackPiece();
            }
            else
            {
                for (int i = 0; i < m_Next.Count; i++)
                {
                    MapPiece mp = m_Next[i];
                    mp.InstanciateRangeOne(cameraPosition, rangeSqur);
                }
            }
        }
    }

    // ------------------------------------------------------------------------
    public void DestroyModel()
    {
        // Objects are returned to their pools before the track model they are parented to is
        // destroyed, because Unity destroys children along with their parent.
        for (int i = 0; i < m_trackObjects.Count; ++i)
        {
            if (m_trackObjects[i])
            {
                m_trackObjects[i].Pool();
                m_trackObjects[i] = null;
            }
        }
        m_trackObjects.Clear();

        if (m_TrackModel != null)
        {
            // Clearing the field makes the range loaders treat this piece as unloaded and build it
            // again when in range.
            GameObject.Destroy(m_TrackModel);
            m_TrackModel = null;
        }

        if (m_DecorationModel != null)
        {
            GameObject.Destroy(m_DecorationModel);
            m_DecorationModel = null;
        }
    }

    // ------------------------------------------------------------------------
    public void ScanPlaneIntersectionPoints(Vector3 localPoint, Vector3 localNormal, List<SceneTraveler> result)
    {
        // Fills the caller's list with at most one traveler per path, at the curve point where the
        // plane cuts that path nearest to localPoint. The list is cleared even when nothing is
        // found.
        result.Clear();
        
        for (int trackIndex = 0, trackCount = m_Piece.m_name.m_paths.Length; trackIndex < trackCount; ++trackIndex)
        {
            TrackPath currentPath = m_Piece.m_name.m_paths[trackIndex];
            if ( currentPath == null )
                continue;

            float minDist = float.MaxValue;
            // NaN marks "no hit yet"; a path whose bestAt stays NaN adds no traveler.
            float bestAt = float.NaN;
            int bestCurve = 0;
            
            for (int curveIndex = 0, curveCount = currentPath.m_curves.Length; curveIndex < curveCount; ++curveIndex)
            {
                Bezier currentCurve = currentPath.m_curves[curveIndex];

                float tempAt = currentCurve.IntersectPlane(localPoint, localNormal);
                if (tempAt == float.NaN)
                    continue;

                Vector3 pt = currentCurve.Interpolate(tempAt);
                float tempDist = (localPoint - pt).sqrMagnitude;
                // A NaN parameter gives a NaN distance, which fails this comparison, so such a
                // curve never becomes the best.
                if (tempDist < minDist)
                {
                    minDist = tempDist;
                    bestAt = tempAt;
                    bestCurve = curveIndex;
                }
            }

            if (!float.IsNaN(bestAt))
            {
                result.Add(new SceneTraveler(this, trackIndex, bestCurve, bestAt));
            }
        }
    }

    // ----------------------------------------------------------------- METHOD
    public void CollideAgainstObjects( Sphere sphere, int heightMask, bool lAllowDamage )
    {
        // i and step live outside the try so the catch blocks can report where the loop failed.
        // step is 1 after the fetch, 2 after HitByPlayer, 3 to 4 around pooling and 5 to 6 inside
        // the icicle swap.
        int i = 0;
        int step = 0;
        try
        {
            for (i = 0; i < m_trackObjects.Count; i++)
            {                
                step = 0;
                MiderelObjectRuntime tor = m_trackObjects[i];
                step++;
                // The collision test receives the negation of lAllowDamage as its third argument.
                if (tor && tor.DoesCollideWithPlayer(sphere, heightMask, lAllowDamage == false))
                {
                    tor.HitByPlayer();
                    step++;
                    TrackObject tr = tor.p_MiderelGameObject.m_ObjectRules;
                    if (tr != null)
                    {
                        // Objects with an enemy event other than none or destroy_enemy, and all
                        // power-ups, are removed on contact; everything else stays on the track
                        // after being hit.
                        if ( ( tr.m_EnemyEvent != EnemyEvent.none && tr.m_EnemyEvent != EnemyEvent.destroy_enemy ) || tr.m_IsPowerUp)
                        {  
                            step++;
                            tor.Pool();
                            step++;
                            // The slot is nulled rather than removed so indices and Count stay
                            // fixed during the loop and for the slot indices given to HitByEnemy.
                            m_trackObjects[i] = null;

                            // The icicle takes the same slot, pose and parent as the object it
                            // replaces, so it is tested and unloaded like any other track object.
                            if (tor.p_MiderelGameObject.m_replaceIcicle)
                            {
                                step++;
                                Debug.Log("Icicle replacement for object with rules: " + tr.m_name);
                                MiderelObjectRuntime icicle = Generator.Instance.m_Icicle.pool.Pop();
                                icicle.m_TransformCache.parent = m_TrackModel.transform;
                                icicle.m_TransformCache.position = tor.m_TransformCache.position;
                                icicle.m_TransformCache.rotation = tor.m_TransformCache.rotation;
                                m_trackObjects[i] = icicle;
                                step++;
                            }
                        }

                        if (tr.m_IsPowerUp)
                        {
                            // Power-ups are reported to the player after they are taken off the
                            // track, using the type from the object's rules.
                            PlayerController.Instance.ObjectCollide(tr.m_PowerupType);
                        }
                    }
                }
            }
        }
        catch (System.ArgumentOutOfRangeException rangeException)
        {
            // Errors are logged and swallowed, so objects after the failing one are not tested in
            // this call.
            Debug.LogError(String.Format("ArgumentOutOfRangeException in CollideAgainstObjects: i({0}) count({1}) step({2})", i, m_trackObjects.Count, step));
            Debug.LogException(rangeException);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(String.Format("Unhandled Exception in CollideAgainstObjects: i({0}) count({1}) step({2})", i, m_trackObjects.Count, step));
            Debug.LogException(ex);
        }
    }

    // ------------------------------------------------------------------------
    public void CollideObjectsAgainstEnemy(MiderelObjectRuntime lEnemy)
    {
        MiderelObjectRuntime tor;
        // Enemies are tested as a sphere of radius 1.1 around the cart's position.
        Sphere sphere = new Sphere(lEnemy.m_TransformCache.position, 1.1f);

        for (int i = 0; i < m_trackObjects.Count; i++)
        {
            tor = m_trackObjects[i];

            if (tor != null && tor.DoesCollideWithEnemy(sphere))
            {
                // The hit handler receives this piece and the slot index along with the enemy.
                tor.HitByEnemy(lEnemy, this, i);
                TrackObject tr = tor.p_MiderelGameObject.m_ObjectRules;
                if (tr != null)
                {
                    // The same removal and icicle rule as for the player, without power-up
                    // reporting or error logging.
                    if ((tr.m_EnemyEvent != EnemyEvent.none && tr.m_EnemyEvent != EnemyEvent.destroy_enemy) || tr.m_IsPowerUp)
                    {
                        tor.Pool();
                        m_trackObjects[i] = null;
                        if (tor.p_MiderelGameObject.m_replaceIcicle)
                        {
                            MiderelObjectRuntime icicle = Generator.Instance.m_Icicle.pool.Pop();
                            icicle.m_TransformCache.parent = m_TrackModel.transform;
                            icicle.m_TransformCache.position = tor.m_TransformCache.position;
                            icicle.m_TransformCache.rotation = tor.m_TransformCache.rotation;
                            m_trackObjects[i] = icicle;
                        }
                    }
                }
            }
        }
    }
    

    // ------------------------------------------------------------------------
    public void DestroyRuntimeObject(MiderelObjectRuntime lObject)
    {
        lObject.Pool();
        // The slot is found by reference and nulled so the list keeps its indices.
        int index = m_trackObjects.FindIndex(o => o == lObject);
        m_trackObjects[index] = null;
    }

    // ------------------------------------------------------------------------
    public void MagnetizeObjects(Sphere sphere, int heightMask)
    {
        // Objects inside the sphere are pulled toward its centre but stay in the list, so later
        // collision tests still see them.
        for (int i = 0; i < m_trackObjects.Count; i++)
        {
            MiderelObjectRuntime tor = m_trackObjects[i];
            if (tor)
            {
                bool test = tor.TestCollide(sphere, heightMask);
                if (test)
                {
                    tor.PullToPlayer(sphere.m_Position);
                }
            }
        }
    }

    // ------------------------------------------------------------------------
    public int GetTrackIndex(TrackPath lTrackPath)
    {
        // Maps a path object to its index in the layout data.
        return m_Piece.m_name.GetTrackIndex(lTrackPath);
    }
}
