/*
 * Drives short visual effects on the puzzle board. Two components move their object each frame
 * along Bezier curves from the moment StartAnimation is called: one along a cubic path with an
 * optional anticipation wobble, one along a quadratic path whose control point is random. The
 * other classes implement IBoardAnimation and are built through static factories, and most share
 * one pattern. A coroutine waits, spawns prefabs through PrefabLoader callbacks, plays sounds, and
 * sets a done flag that ShouldDestroy reports. Blaster animations share static counters that
 * throttle their activation sound across instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Audio;
using Belsavel.UI;

namespace Belsavel.Game
{
/// <summary>
/// Moves its GameObject along a cubic Bezier curve after StartAnimation and works out a scale and
/// rotation each frame. It exposes that scale and rotation through properties but never applies
/// them to the transform; it only writes the position.
/// </summary>
public class AnimationFish : MonoBehaviour
{
    /// <summary>
    /// Progress along the curve, computed from time on each update. It is negative during the
    /// anticipation phase and is not clamped here.
    /// </summary>
    private float _timeParameter;
    private Vector3 _scale = Vector3.one;
    private Quaternion _rotation = Quaternion.identity;
    private Vector3 _position = Vector3.zero;

    private float _anticipationDuration;
    private float _animationDuration;
    
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private Vector3 _startControlPoint;
    private Vector3 _endControlPoint;
    /// <summary>
    /// Used only to skip all work when start and end coincide.
    /// </summary>
    float _distance;
    /// <summary>
    /// The absolute time at which progress reaches 1, covering both the anticipation and the
    /// flight.
    /// </summary>
    float _endTime;
    /// <summary>
    /// Multiplies the amplitude of the anticipation wobble in FishScale.
    /// </summary>
    float _scaleParameter = 1f;

    /// <summary>
    /// Becomes true on the first frame the progress is at least 0. Nothing in this class resets it.
    /// </summary>
    bool _flying;
    bool _animating;

    public float TimeParameter { get { return _timeParameter; } }
    public Vector3 Scale { get { return _scale; }}
    public Quaternion Rotation { get { return _rotation; }}
    public bool IsFlying { get { return _flying; }}
    public bool IsAnimating { get { return _animating; }}


    
    void Update()
    {
        if(!_animating)
            return;

        CurveTowardsDestination();
    }
    
    void CurveTowardsDestination()
    {
        // With zero distance the method returns before doing anything. _animating stays true and
        // the exposed values never change.
        if(_distance == 0)
            return;
                
        // Example: duration 1 and anticipation 0.5, started at time 10, give _endTime 11.5. At
        // time 10 the value is 1-1.5/1 = -0.5, at 10.5 it is 0, and at 11.5 it is 1.
        _timeParameter = 1-(_endTime - Time.time)/_animationDuration;
        
        // During anticipation only the wobble scale and jiggle rotation are updated. The transform
        // does not move.
        if(_timeParameter < 0)
        {
            _scale = FishScale;
            _rotation = FishJiggle;
            return;
        }

        _flying = true;
        
        // Shrinks linearly from 1 at the start of the flight to 0.5 at progress 1, and leaves z at
        // 1.
        float scale = 1-0.5f*_timeParameter;
        _scale = new Vector3(scale,scale,1);
        
        _rotation = PathRotation;
        
        Vector3 newPosition = Bezier.GetPoint(_startPosition, _startControlPoint, _endControlPoint, _endPosition, _timeParameter);
        _position = newPosition;
        // The check uses the transform position set on the previous frame. Arrival is therefore
        // detected one frame after the curve reaches the end, and then the object snaps exactly
        // onto _endPosition.
        if(Vector3.Distance(gameObject.transform.position, _endPosition) < 0.001f)
        {
            _position = _endPosition;
            _animating = false;
        }
        
        gameObject.transform.position = _position;
    }
    
    public Quaternion PathRotation
    {
        get
        {
            
            // The curve tangent, offset by a constant vector, is reversed and made the look
            // direction with forward as up. Clearing the x and y components afterwards leaves only
            // the z and w parts of that rotation.
            Vector3 velocity = Bezier.GetFirstDerivative(_startPosition, _startControlPoint, _endControlPoint, _endPosition, _timeParameter) - new Vector3(1f,1f,0f);
            Quaternion rotation = Quaternion.LookRotation(-velocity, Vector3.forward);
            rotation.x = 0;
            rotation.y = 0;
                        
            return rotation;
        }
    }
    
    Quaternion FishRotation
    {
    get
    {
        // Swings between -10 and +10 degrees about z as the progress changes.
        return Quaternion.Euler(0,0,10*Mathf.Cos(_timeParameter*15));
    }
    }
    
    Quaternion FishJiggle
    {
    get
    {
        // The smaller anticipation swing: between -4 and +4 degrees about z, at a faster rate than
        // FishRotation.
        return Quaternion.Euler(0,0,4*Mathf.Cos(_timeParameter*20));
    }
    }
    
    Vector3 FishScale
    {
    get
    {
        // This is only read while progress is negative, so the factor is above 1 there. Example:
        // progress -0.5 gives 1.5^4 ≈ 5.06, and with _scaleParameter 1 the scale swings by about
        // ±0.10 around 1. Values under 0.1 are cut to zero so the wobble stops outright.
        float factor = Mathf.Pow(1f-_timeParameter,4);
        if(factor < 0.1f)
            factor = 0;
        
        float scale = 1 + 0.02f*_scaleParameter*Mathf.Cos(_timeParameter*30)*factor;
        return new Vector3(scale,scale,scale);
    }
    }
    
    int RandomSign()
    {
        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1, mapped to
        // -1 or +1.
        return Random.Range(0,2)*2-1;
    }
    
    /// <summary>
    /// Captures the current position as the start, so a call made mid-flight restarts the path from
    /// wherever the object is. Rectangle glass bends the path out to the left of the start and
    /// brings it in from right and below the end. Any other glass type uses only vertical offsets
    /// of 2.
    /// </summary>
    public void StartAnimation(Vector3 endPosition, float animationDuration, float anticipationDuration=0, float scaleParameter = 1, GlassType type = GlassType.Rectangle) 
    {
        
        _scaleParameter = scaleParameter;
        
        _startPosition = gameObject.transform.position;
        _endPosition = endPosition;
        _distance = Vector3.Distance(_startPosition,_endPosition);
        if(type == GlassType.Rectangle)
        {
            _startControlPoint = _startPosition + new Vector3(-4,0,0);
            _endControlPoint = _endPosition + new Vector3(4,-2,0);
        } 
        else
        {
            _startControlPoint = _startPosition + new Vector3(0,2,0);
            _endControlPoint = _endPosition + new Vector3(0,-2,0);
        }
        
        _anticipationDuration = anticipationDuration;
        _animationDuration = animationDuration;
        _endTime = Time.time + _anticipationDuration + _animationDuration;
        
        _animating = true;
    }
}
/// <summary>
/// Throws its GameObject along a quadratic Bezier arc toward a target, choosing the arc's control
/// point at random. It scales the object from its depth so the object seems to come closer
/// mid-flight.
/// </summary>
public class AnimationThrownObstacle : MonoBehaviour
{
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private Vector3 _controlPoint;
    float _distance;
    private float _animationDuration;
    float _endTime;
    float _bezierParameter;
    float _angle;
    bool _animating;
    
    // Update is called once per frame
    void Update()
    {
        if(!_animating)
            return;
        
        CurveTowardsDestination();
    }
    
    void CurveTowardsDestination()
    {
        // The parameter is still 0 only before the first progress value is stored. StartAnimation
        // does not reset it, so the random control point is picked on the first animated frame.
        if(_bezierParameter == 0)
        {
            _distance = Vector3.Distance(_startPosition,_endPosition);
            Vector3 controlCenter = Vector3.Lerp(_startPosition,_endPosition,0.5f);
            // Example: a distance of 4 gives a sideways offset in [0, 1.8) and a depth between -6
            // and -4. The random roll about z changes only x and y, so the control point always
            // sits d to 1.5d toward negative z from the midpoint.
            Vector3 vector = new Vector3(UnityEngine.Random.Range(0,_distance*0.45f),0,UnityEngine.Random.Range(-_distance,-_distance*1.5f));
            Quaternion randomDirection = Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360));
            _controlPoint = controlCenter+randomDirection*vector;
        }
        
        // Clamping at 1 keeps the final frames on the end point instead of running past it.
        float animationProgress = Mathf.Min(1, 1-(_endTime - Time.time)/_animationDuration);
        _bezierParameter = animationProgress;
        gameObject.transform.position = Bezier.GetPoint(_startPosition,_controlPoint,_endPosition, _bezierParameter);
        
        // A negative depth along the arc makes the scale exceed 1. Example: z = -2 with a distance
        // of 4 gives 1 - (-2/4) = 1.5.
        float scale = 1-gameObject.transform.position.z/_distance;
        gameObject.transform.localScale = new Vector3(scale,scale,1);
        
        if(Vector3.Distance(gameObject.transform.position, _endPosition) < 0.001f)
        {
            gameObject.transform.position = _endPosition;
            _animating = false;
        }
    }
    
    /// <summary>
    /// Each call advances the stored angle by 5 degrees, so the spin speed depends on how often
    /// callers poll it.
    /// </summary>
    public Quaternion Rotation()
    {
        _angle+=5;
        return Quaternion.Euler(0,0,_angle);
    }
    
    public void StartAnimation(Vector3 endPosition, float animationDuration)
    {
        _animating = true;
        _startPosition = gameObject.transform.position;
        _endPosition = endPosition;
        _animationDuration = animationDuration;
        _endTime = Time.time + _animationDuration;
    }
}

/// <summary>
/// A plain object that tracks one blaster arm. It has no Update of its own: the coroutines run on
/// the starting TileSlot and the loaded BlasterController drives the arm.
/// </summary>
public class BoardAnimationBlaster : IBoardAnimation
{
    public enum BlasterAnimationType { Column, Row, Cross};

    public const string SFX_BLASTER_ACTIVATE = "sfx_blaster_activate.wav";
    public const string SFX_CROSSBLASTER_ACTIVATE = "sfx_piece_crossblaster_activate.wav";

    public static readonly float animationDistanceDelay = 0.05f;

    /// <summary>
    /// Null until the prefab loader callback assigns it. ShouldDestroy treats null as finished.
    /// </summary>
    BlasterController _blasterControl = null;


    /// <summary>
    /// Targets are indexed by position. Cross uses entries 0 to 3, Column uses 2 and 3, and Row
    /// uses 0 and 1, so the list needs at least four entries for Cross or Column and two for Row.
    /// One sound coroutine is started per call, whatever the number of arms.
    /// </summary>
    public static List<IBoardAnimation> MakeBoardAnimations(TileSlot startingSlot, List<Vector3> targets, BlasterAnimationType type, float delay)
    {
        List<IBoardAnimation> animations = new List<IBoardAnimation>();
        switch (type)
        {
            case BlasterAnimationType.Cross:
                animations.Add(MakeObject(startingSlot, targets[0], type, delay));
                animations.Add(MakeObject(startingSlot, targets[1], type, delay));
                animations.Add(MakeObject(startingSlot, targets[2], type, delay));
                animations.Add(MakeObject(startingSlot, targets[3], type, delay));
                break;
            case BlasterAnimationType.Column:
                animations.Add(MakeObject(startingSlot, targets[2], type, delay));
                animations.Add(MakeObject(startingSlot, targets[3], type, delay));
                break;
            case BlasterAnimationType.Row:
                animations.Add(MakeObject(startingSlot, targets[0], type, delay));
                animations.Add(MakeObject(startingSlot, targets[1], type, delay));
                break;
        }

        startingSlot.StartCoroutine(PlayBlasterSound(type, delay));

        return animations;
    }


    static IEnumerator PlayBlasterSound(BlasterAnimationType type, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Throttles sounds in windows anchored at the first frame of a burst, not a sliding
        // window. Example: starting fresh, calls at frames 100, 102, 105, 107 and 108 give counts
        // 0, 1, 2, 3 and 4. Only the fifth is silenced.
        if(Mathf.Abs(Time.frameCount - _frameCount) < 10)
            _soundsPlayed++;
        else
        {
            _soundsPlayed = 0;
            _frameCount = Time.frameCount;
        }
        if(_soundsPlayed > 3)
            yield break;
        switch (type)
        {
            case BlasterAnimationType.Cross:
                AudioController.Instance.PlaySFX(SFX_CROSSBLASTER_ACTIVATE);
                break;
            case BlasterAnimationType.Column:
            case BlasterAnimationType.Row:
                AudioController.Instance.PlaySFX(SFX_BLASTER_ACTIVATE);
                break;
        }
    }

    static BoardAnimationBlaster MakeObject(TileSlot startingSlot, Vector3 destinationPosition, BlasterAnimationType type, float delay)
    {
        Vector3 startingPosition = startingSlot.WorldPosition();

        float rotation = 0;
        // The x comparison wins, so any target to the side uses a horizontal angle even if it also
        // differs in y. A target at the same position keeps rotation 0.
        if (destinationPosition.x < startingPosition.x)
            rotation = 0;
        else if (destinationPosition.x > startingPosition.x)
            rotation = 180;
        else if (destinationPosition.y > startingPosition.y)
            rotation = 270;
        else if (destinationPosition.y < startingPosition.y)
            rotation = 90;

        BoardAnimationBlaster obj = new BoardAnimationBlaster();
        startingSlot.StartCoroutine(ShowBlasterAfterDelay(obj, startingSlot, rotation, destinationPosition, delay));
        return obj;
    }

    /// <summary>
    /// The arm prefab is parented to the slot. The callback resets its local rotation before
    /// turning it about z, so the angle is absolute relative to the slot.
    /// </summary>
    static IEnumerator ShowBlasterAfterDelay(BoardAnimationBlaster obj, TileSlot startingSlot, float rotation, Vector3 destinationPosition, float delay)
    {
        yield return new WaitForSeconds(delay);

        //Create the blaster
        string prefabName = AssetRegistry.Instance.GetAssetName("ROW_BLASTER_ARM");
        PrefabLoader.InstantiateOnObject(startingSlot.gameObject, prefabName,
        delegate (GameObject loadedObject)
        {
            obj._blasterControl = loadedObject.GetComponent<BlasterController>();
            obj._blasterControl.targetPosition = destinationPosition;
            loadedObject.transform.localRotation = Quaternion.identity;
            loadedObject.transform.Rotate(0, 0, rotation);
            loadedObject.transform.localScale = new Vector3(1f, 1f, 1f);
        });
    }

    public bool ShouldDestroy()
    {
        return _blasterControl == null || _blasterControl.shouldCleanup;
    }

    /// <summary>
    /// Nothing to do here. The arm is already scheduled by MakeObject's coroutine.
    /// </summary>
    public void StartAnimation()
    {
    }

    public void Destroy()
    {
    }

    /// <summary>
    /// Static, so the sound throttle state is shared by every blaster animation.
    /// </summary>
    private static int _frameCount;
    private static int _soundsPlayed;
}

/// <summary>
/// Plays a row and a column prefab under one new object. It starts its fixed timer only after both
/// asynchronous loads have called back.
/// </summary>
public class BoardAnimationBoostCrossBlaster : MonoBehaviour, IBoardAnimation
{
    public static readonly float animationDuration = 3.5f;
    private bool _doneAnimating;
    private bool _onePrefabDoneLoading;

    public static List<IBoardAnimation> MakeBoardAnimations(TileSlot slot)
    {
        GameObject gameObject = new GameObject("WhippedCreamBoost");
        gameObject.transform.position = slot.WorldPosition();
        BoardAnimationBoostCrossBlaster boostAnim = gameObject.AddComponent<BoardAnimationBoostCrossBlaster>();
        PrefabLoader.InstantiateOnObject(gameObject, "Boost_CreamRow",
        delegate (GameObject loadedObject)
        {
            // Translate defaults to local space. The row prefab is shifted by minus the slot's X
            // and the column prefab by the slot's Y.
            loadedObject.transform.Translate(new Vector3(-slot.X, 0f, 0f));
            boostAnim.StartAnimationWhenBothPrefabsDone();
        });
        PrefabLoader.InstantiateOnObject(gameObject, "Boost_CreamColumn",
        delegate (GameObject loadedObject)
        {
            loadedObject.transform.Translate(new Vector3(0f, slot.Y, 0f));
            boostAnim.StartAnimationWhenBothPrefabsDone();
        });
        return new List<IBoardAnimation>() {boostAnim};
    }

    /// <summary>
    /// Counts load callbacks with one flag. The first call only records itself, and the second
    /// starts the timer, so load order does not matter.
    /// </summary>
    public void StartAnimationWhenBothPrefabsDone()
    {
        if (_onePrefabDoneLoading)
            StartCoroutine(DelayForAnimation());
        else
            _onePrefabDoneLoading = true;
    }

    /// <summary>
    /// The 3.5 seconds count from the second prefab load, not from MakeBoardAnimations.
    /// </summary>
    public IEnumerator DelayForAnimation()
    {
        yield return new WaitForSeconds(animationDuration);
        _doneAnimating = true;
    }

    public bool ShouldDestroy()
    {
        return _doneAnimating;
    }

    public void StartAnimation()
    {
    }

    public void Destroy()
    {
        // Destroying the root object also removes both loaded prefabs parented to it.
        Destroy(gameObject);
    }
}

/// <summary>
/// Plays a single prefab and reports done 1.3 seconds after that prefab finishes loading.
/// </summary>
public class BoardAnimationBoostTileRemover : MonoBehaviour, IBoardAnimation
{
    public static readonly float animationDuration = 1.3f;
    private bool _doneAnimating;

    public static List<IBoardAnimation> MakeBoardAnimations(TileSlot slot)
    {
        GameObject gameObject = new GameObject("ScoopBoost");
        gameObject.transform.position = slot.WorldPosition();
        BoardAnimationBoostTileRemover boostAnim = gameObject.AddComponent<BoardAnimationBoostTileRemover>();
        PrefabLoader.InstantiateOnObject(gameObject, "Boost_Scoop",
        delegate (GameObject loadedObject)
        {
            boostAnim.StartCoroutine(boostAnim.DelayForAnimation());
        });
        return new List<IBoardAnimation>() {boostAnim};
    }

    public IEnumerator DelayForAnimation()
    {
        yield return new WaitForSeconds(animationDuration);
        _doneAnimating = true;
    }

    public bool ShouldDestroy()
    {
        return _doneAnimating;
    }

    public void StartAnimation()
    {
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}


/// <summary>
/// Has no visuals of its own: it plays a sound and reports done after a fixed 2.4 seconds.
/// </summary>
public class BoardAnimationBurrow : MonoBehaviour, IBoardAnimation
{
    private float _animationDuration = 2.4f;
    private bool _animationOver;

    public static BoardAnimationBurrow MakeObject()
    {
        GameObject newObject = new GameObject("ReinforcingBurrow");
        BoardAnimationBurrow burrow = newObject.AddComponent<BoardAnimationBurrow>();
        return burrow;
    }
    
    public bool ShouldDestroy()
    {
        if(!_animationOver)
            return false;
            
        return true;
    }
    
    public void StartAnimation()
    {
        _animationOver = false;
        StartCoroutine(ContinueAnimation());
    }
    
    public void Destroy()
    {
        Destroy(gameObject);
    }

    IEnumerator ContinueAnimation()
    {
        AudioController.Instance.PlaySFX("sfx_critter_reinforcing.wav");
        yield return new WaitForSeconds(_animationDuration);   
        _animationOver = true;
    }
}

public class BoardAnimationCritter : MonoBehaviour, IBoardAnimation
{
    private float _animationTime;
    private static float _animationDuration = 1.5f;
    private bool _animationOver;
    private SpecialTileType _specialTileType;
    private TileSlot _activatingSlot;
    private TileSlot _destinationSlot;
    private AnimationCritter _animation;
    private MeshRenderer _renderer;
    private ParticleSystem[] _trailParticleSystems = null;
    /// <summary>
    /// Extra delay before the coroutine starts. It must be set before StartAnimation to have any
    /// effect.
    /// </summary>
    public float waitTime = 0;
    
    /// <summary>
    /// The flight time scales with distance, at 1.5 seconds per 8 units. Example: a destination 4
    /// units away gives 1.5 × 4/8 = 0.75 seconds.
    /// </summary>
    public static BoardAnimationCritter MakeObject(TileSlot activatingSlot, TileSlot destinationSlot)
    {
        Vector3 startPosition = activatingSlot.transform.position;
        GameObject newObject = new GameObject("FlyingCritter");
        newObject.AddComponent<BoardAnimationCritter>();
        newObject.AddComponent<AnimationCritter>();
        newObject.transform.position = startPosition;
        BoardAnimationCritter critter = newObject.GetComponent<BoardAnimationCritter>();
        critter._destinationSlot = destinationSlot;
        critter._animation = newObject.GetComponent<AnimationCritter>();
        critter._activatingSlot = activatingSlot;
        critter._animationTime = _animationDuration * (Vector3.Distance(startPosition, destinationSlot.transform.position)/8f);
        return critter;
    }

    public bool ShouldDestroy()
    {
        if(!_animationOver)
            return false;

        return true;
    }
    
    public void StartAnimation()
    {
        _animationOver = false;
        StartCoroutine(WaitForAnimation());
    }

    public float AnimationTime()
    {
        return _animationTime;
    }

    IEnumerator WaitForAnimation()
    {
        yield return new WaitForSeconds(waitTime);

        // The source tile is hidden only when its primary property allows removal. Otherwise it
        // stays visible under the flying critter.
        if(_activatingSlot.TileObject.PrimaryProperty.CanBeRemoved())
            _activatingSlot.TileObject.tileBehaviour.gameObject.SetActive(false);
        // The flying prefab name is the Burrow entry of the property tile prefab table with a
        // suffix appended.
        string prefabName = Singleton<AppConstants>.Instance.TilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.Burrow] + "_critter_flying";
        PrefabLoader.InstantiateOnObject(gameObject, prefabName,
        delegate(GameObject loadedObject)
        {
            _renderer = loadedObject.GetComponentInChildren<MeshRenderer>();
        });
        AudioController.Instance.PlaySFX("sfx_critter_flying.wav");
        _animation.StartAnimation(_destinationSlot.transform.position, _animationTime);
        // Waits exactly the flight time passed to the mover, then hides the flying model and marks
        // the animation over.
        yield return new WaitForSeconds(_animationTime);
        _renderer.enabled = false;
        _animationOver = true;
    }
    
    public void Destroy()
    {
        Destroy(gameObject);
    }
}

/// <summary>
/// After a delay, jumps to the moves counter's world position and attaches a UI trail. It then
/// flies to the destination slot and, unless the type is None, turns that slot's tile into a
/// special tile and reports a move.
/// </summary>
public class BoardAnimationEndGameBonus : MonoBehaviour, IBoardAnimation
{
    public static readonly float animationDuration = 1f;
    private bool _typeChanged;
    private SpecialTileType _specialTileType;
    private TileSlot _destinationSlot;
    private AnimationBezierCurve _animation;
    private float _initialDelay;
    private AppBoardController _boardController;

    public static BoardAnimationEndGameBonus MakeObject(TileSlot destinationSlot, SpecialTileType specialTileType, float initialDelay, AppBoardController boardController)
    {
        GameObject newObject = new GameObject("FlyingEndGameBonus");
        newObject.AddComponent<AnimationBezierCurve>();
        BoardAnimationEndGameBonus animation = newObject.GetOrAddComponent<BoardAnimationEndGameBonus>();
        animation._specialTileType = specialTileType;
        animation._destinationSlot = destinationSlot;
        animation._animation = newObject.GetComponent<AnimationBezierCurve>();
        animation._initialDelay = initialDelay;
        animation._boardController = boardController;
        return animation;
    }

    public bool ShouldDestroy()
    {
        if(!_typeChanged)
            return false;

        return true;
    }
    
    public void StartAnimation()
    {
        _typeChanged = false;
        StartCoroutine(ChangeType());
    }
    
    IEnumerator ChangeType()
    {
        yield return new WaitForSeconds(_initialDelay);

        // Starts the flight from where the moves text sits on screen, not from any board slot.
        gameObject.transform.position = UI.PuzzleView.movesTextWorldPosition;

        ViewManagerRegistry.MainViewManager.CreateAtWorldPoint(AssetRegistry.Instance.GetAssetName("END_GAME_BONUS_TRAIL"), gameObject.transform.position, delegate(GameObject obj)
        {
            // The trail is a UI object that tracks this object's transform, so it follows the
            // flight.
            FollowTransformUIObject uiObj = obj.GetOrAddComponent<FollowTransformUIObject>();
            uiObj.TargetTransform = gameObject.transform;

            obj.SetActive(true);
        });
        _animation.StartAnimation(_destinationSlot.transform.position, animationDuration, 0f);
        yield return new WaitForSeconds(animationDuration);

        if (_specialTileType != SpecialTileType.None)
        {
            TilePrimaryPropertySpecialMessage specialMessage = new TilePrimaryPropertySpecialMessage();
            // The new special keeps the existing tile's color and changes only its special type.
            specialMessage.tileColor = _destinationSlot.TileObject.TileColor;
            specialMessage.specialType = _specialTileType;
            TilePrimaryPropertySpecial special = new TilePrimaryPropertySpecial();
            special.SetupWithMessage(specialMessage);

            AudioController.Instance.PlaySFXNoOverlap("sfx_level_lasthurrah.wav", 10);

            _destinationSlot.TileObject.PrimaryProperty = special;
            ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.EndGameBonusMove);
            // Runs after the property is replaced, so the board update sees the new special tile.
            _boardController.UpdateGameWithMoveMade();
        }
        // Set even when the type is None, so ShouldDestroy still turns true after the flight.
        _typeChanged = true;
    }
    
    public void Destroy()
    {
        Destroy(gameObject);
    }
}

/// <summary>
/// Flies a firework from the activating slot to the destination, then plays a hit effect. The total
/// time is the distance-scaled trail plus a fixed boom time. Example: 8 units gives 1.3 + 0.43 =
/// 1.73 seconds.
/// </summary>
public class BoardAnimationFirework : MonoBehaviour, IBoardAnimation
{
    public const string SFX_FIREWORK_LAUNCH = "sfx_firework_launch.wav";
    public const string SFX_FIREWORK_HIT = "sfx_firework_hit.wav";

    /// <summary>
    /// This default is replaced by the distance-based value in MakeObject.
    /// </summary>
    private float _trailDuration = 0.42f;
    private float _boomDuration = 0.43f;
    private float _animationTime;
    private static float _animationDuration = 1.3f;
    private bool _animationOver;
    private SpecialTileType _specialTileType;
    private TileSlot _activatingSlot;
    private TileSlot _destinationSlot;
    private AnimationFirework _animation;
    private MeshRenderer _renderer;
    private ParticleSystem[] _trailParticleSystems = null;
    public float waitTime = 0;
    
    public static BoardAnimationFirework MakeObject(TileSlot activatingSlot, TileSlot destinationSlot)
    {
        Vector3 startPosition = activatingSlot.transform.position;
        GameObject newObject = new GameObject("FlyingFirework");
        newObject.AddComponent<BoardAnimationFirework>();
        newObject.AddComponent<AnimationFirework>();
        newObject.transform.position = startPosition;
        BoardAnimationFirework rocket = newObject.GetComponent<BoardAnimationFirework>();
        rocket._destinationSlot = destinationSlot;
        rocket._animation = newObject.GetComponent<AnimationFirework>();
        rocket._activatingSlot = activatingSlot;
        rocket._trailDuration = _animationDuration * (Vector3.Distance(startPosition, destinationSlot.transform.position)/8f);
        rocket._animationTime = rocket._trailDuration + rocket._boomDuration;
        return rocket;
    }
    
    // Update is called once per frame
    void Update() 
    {
        if(_animation == null)
            return;
            
        // Copies the mover's rotation onto this object every frame once the mover is assigned.
        gameObject.transform.rotation = _animation.Rotation();
    }

    public bool ShouldDestroy()
    {
        if(!_animationOver)
            return false;
            
        return true;
    }
    
    public void StartAnimation()
    {
        _animationOver = false;
        StartCoroutine(WaitForAnimation());
    }

    public float AnimationTime()
    {
        return _animationTime;
    }

    IEnumerator WaitForAnimation()
    {
       
        yield return new WaitForSeconds(waitTime);
        
        // As with the critter, the source tile is hidden only if its property can be removed.
        if(_activatingSlot.TileObject.PrimaryProperty.CanBeRemoved())
            _activatingSlot.TileObject.tileBehaviour.gameObject.SetActive(false);
        
        // Create flying projectile
        PrefabLoader.InstantiateOnObject(gameObject,
            Singleton<AppConstants>.Instance.TilePrefabs.fireworkTile + "_flying",
            delegate(GameObject loadedObject)
        {
            _renderer = loadedObject.GetComponentInChildren<MeshRenderer>();
        });

        string prefabName = AssetRegistry.Instance.GetAssetName("ROCKET_TRAIL");
        PrefabLoader.InstantiateOnObject(gameObject, prefabName,
       delegate(GameObject loadedObject)
       {
            // Offsets the trail slightly down and left of the projectile's origin.
            loadedObject.transform.localPosition = (new Vector3(-0.2f, -0.2f, 0));
            _trailParticleSystems = loadedObject.GetComponentsInChildren<ParticleSystem>();
       });

        AudioController.Instance.PlaySFXNoOverlap(SFX_FIREWORK_LAUNCH, 10);

        _animation.StartAnimation(_destinationSlot.transform.position, _trailDuration);
        yield return new WaitForSeconds(_trailDuration);
        _renderer.enabled = false;

        // The trail loads asynchronously and may not be present yet, hence the null check.
        if(_trailParticleSystems != null)
        {
            // Turning off emission stops new particles only. Particles already alive finish their
            // lifetime, so the trail fades instead of vanishing.
            DisableEmission(_trailParticleSystems);
        }
        prefabName = AssetRegistry.Instance.GetAssetName("ROCKET_BOOM");
        // The boom prefab needs no setup after loading, so no callback is passed.
        PrefabLoader.InstantiateOnObject(gameObject, prefabName, null);


        AudioController.Instance.PlaySFXNoOverlap(SFX_FIREWORK_HIT, 10);

        // Holds the object alive through the boom before reporting done, so Destroy does not cut
        // the effect short.
        yield return new WaitForSeconds(_boomDuration);

        _animationOver = true;
    }
    
    public void Destroy()
    {
        Destroy(gameObject);
    }

    private static void DisableEmission(ParticleSystem[] systems)
    {
        foreach(ParticleSystem system in systems)
        {
            system.enableEmission = false;
        }
    }
}

/// <summary>
/// Plays the arming sound without overlap and reports done after one second. It has no visuals of
/// its own.
/// </summary>
public class BoardAnimationFireworkPad : MonoBehaviour, IBoardAnimation
{
    public const string SFX_FIREWORK_ARMED = "sfx_firework_armed.wav";

    private float _sfxDuration = 1f;
    private bool _animationOver;

    public static BoardAnimationFireworkPad MakeObject()
    {
        GameObject newObject = new GameObject("ArmingFirework");
        BoardAnimationFireworkPad firework = newObject.AddComponent<BoardAnimationFireworkPad>();
        return firework;
    }
    
    public bool ShouldDestroy()
    {
        if(!_animationOver)
            return false;
            
        return true;
    }
    
    public void StartAnimation()
    {
        _animationOver = false;
        StartCoroutine(ContinueAnimation());
    }
    
    public void Destroy()
    {
        Destroy(gameObject);
    }

    IEnumerator ContinueAnimation()
    {
        AudioController.Instance.PlaySFXNoOverlap(SFX_FIREWORK_ARMED, 10);
        yield return new WaitForSeconds(_sfxDuration);
        _animationOver = true;
    }
}
}
