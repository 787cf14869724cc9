/*
 * Animates a UI element in and out by sliding it toward a screen edge, scaling it to zero or
 * fading a CanvasGroup, with ShowType and HideType chosen separately. On first use it measures the
 * shown state and derives off-screen positions. For a Canvas it wraps the children in a stretched
 * child object, and that child is what moves. Show and Hide run unscaled-time coroutines that snap
 * to the final state through InstantShow or InstantHide and then raise OnShow or OnHide. When show
 * and hide drive different properties, each also restores the other one, and the _active flag
 * keeps a late-finishing show from acting after a hide.
 */
using System;
using System.Collections;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.UI;

public class ElementAnimator : MonoBehaviour, IElementAnimator
{
    /// <summary>
    /// Raised at the start of Show and Hide, after running animations are stopped and before new
    /// ones begin; OnShow and OnHide below are raised once the element has reached its final state.
    /// </summary>
    public Action OnStartShow;
    public Action OnStartHide;

    /// <summary>
    /// Chooses which property an animation drives. MoveTop to MoveRight slide along one axis, Scale
    /// goes to or from zero scale, Alpha fades a CanvasGroup, and None switches state instantly.
    /// All four Move values share one property, so a Move show and a Move hide count as the same
    /// channel.
    /// </summary>
    public enum HideSideType
    {
        None,
        MoveTop,
        MoveBottom,
        MoveLeft,
        MoveRight,
        Scale,
        Alpha
    }
    
    /// <summary>
    /// ShowType also sets the hidden state that InstantHide leaves behind: alpha 0, zero scale, or
    /// _startPosition.
    /// </summary>
    public HideSideType ShowType = HideSideType.MoveTop;
    public float ShowTime = 0.5f;

    public HideSideType HideType = HideSideType.MoveTop;
    /// <summary>
    /// ShowTime and HideTime are durations in seconds; movement runs at a constant speed, so a
    /// longer path moves faster.
    /// </summary>
    public float HideTime = 0.5f;
    /// <summary>
    /// When set, each completed Move hide swaps _startPosition and _hidePosition, so the next show
    /// enters from the side the element last left by.
    /// </summary>
    public bool ShowFromHide;

    /// <summary>
    /// Adds a decaying sine overshoot after show animations only; ElasticTime is how long the
    /// overshoot takes to die out.
    /// </summary>
    public bool Elastic;
    public float ElasticTime = 0.5f;

    public Action OnShow { get; set; }
    public Action OnHide { get; set; }

    /// <summary>
    /// Handles of the running animations. Show may put a restore animation for the hide property
    /// into _hideCoroutine, so both handles are stopped before anything new starts.
    /// </summary>
    protected Coroutine _showCoroutine;
    protected Coroutine _hideCoroutine;

    /// <summary>
    /// _showPosition is the resting position, in anchoredPosition units when the moving transform
    /// has a RectTransform and in world units otherwise; _hidePosition is where a Move hide ends
    /// and _startPosition is where a Move show begins.
    /// </summary>
    protected Vector3 _showPosition;
    protected Vector3 _hidePosition;
    protected Vector3 _startPosition;
    
    /// <summary>
    /// _showSize and _startAlpha are the scale and alpha measured at initialisation and treated as
    /// the fully shown values.
    /// </summary>
    protected Vector3 _showSize;

    protected float _startAlpha;
    /// <summary>
    /// Set only when ShowType or HideType is Alpha; the Alpha branches below rely on that.
    /// </summary>
    protected CanvasGroup _canvasGroup;
    
    /// <summary>
    /// True between a show and the next hide; show-completion callbacks check it, so a show that
    /// finishes after a hide has begun does nothing.
    /// </summary>
    protected bool _active;
    
    protected bool _initialized;
    
    /// <summary>
    /// The transform that is actually animated: a created child when the element has a Canvas,
    /// otherwise this transform. The RectTransform is null when it has none, which switches every
    /// path to world positions.
    /// </summary>
    private Transform _screenMovingTransfrom;
    private RectTransform _screenMovingRectTransfrom;

    /// <summary>
    /// When true, Hide's callback waits for the hide to finish; when false, it runs as soon as Hide
    /// has started the animation.
    /// </summary>
    private bool _showNextAfterAnimation;

    /// <summary>
    /// Measuring happens only once; later calls only update the callback flag.
    /// </summary>
    public void Init(bool showNextAfterAnim)
    {
        _showNextAfterAnimation = showNextAfterAnim;
        DetectIfScreenOnCanvas();
    }

    public virtual void Show()
    {
        if (gameObject == null)
        {
            return;
        }
        
        // Lazy initialisation for callers that skip Init.
        if (!_initialized)
        {
            DetectIfScreenOnCanvas();
        }
        
        // Activated before starting coroutines, which Unity cannot run on an inactive object.
        gameObject.SetActive(true);
        _active = true;
        
        if (_showCoroutine != null)
        {
            StopCoroutine(_showCoroutine);
        }
        if (_hideCoroutine != null)
        {
            StopCoroutine(_hideCoroutine);
        }
        
        if (OnStartShow != null)
        {
            OnStartShow();
        }
        
        // When show and hide drive different properties, the hide property is animated back to its
        // shown value over ShowTime alongside the show. Example: ShowType Scale with HideType
        // Alpha runs a scale-up and an alpha return to _startAlpha together.
        if (ShowType != HideType)
        {
            if (!IsMoveType(ShowType) || !IsMoveType(HideType))
            {
                switch (HideType)
                {
                    case HideSideType.Alpha:
                        _hideCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true));
                        break;
                    case HideSideType.Scale:
                        _hideCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true));
                        break;
                    case HideSideType.MoveTop:
                    case HideSideType.MoveBottom:
                    case HideSideType.MoveLeft:
                    case HideSideType.MoveRight:
                        _hideCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true));
                        break;
                }
            }
        }
        
        switch (ShowType)
        {
            case HideSideType.Alpha:
                _showCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true, () =>
                {
                    // A hide started in the meantime clears _active, so the finished show neither
                    // snaps nor raises OnShow.
                    if (!_active) return;
                    InstantShow();
                    
                    if (OnShow != null)
                    {
                        OnShow();
                    }
                }));
                break;
            case HideSideType.Scale:
                _showCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true, () =>
                {
                    if (!_active) return;
                    InstantShow();
                    
                    if (OnShow != null)
                    {
                        OnShow();
                    }
                }));
                break;
            case HideSideType.MoveTop:
            case HideSideType.MoveBottom:
            case HideSideType.MoveLeft:
            case HideSideType.MoveRight:
                _showCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true, () =>
                {
                    if (!_active) return;
                    InstantShow();
                    
                    if (OnShow != null)
                    {
                        OnShow();
                    }
                }));
                break;
            default:
                InstantShow();
                
                if (OnShow != null)
                {
                    OnShow();
                }
                break;
        }
    }

    public virtual void Hide()
    {
        Hide(null);
    }

    public virtual void Hide(Action onHideCallback)
    {
        if (gameObject == null)
        {
            if (onHideCallback != null)
            {
                onHideCallback();
            }
                
            return;
        }
        
        if (!_initialized)
        {
            DetectIfScreenOnCanvas();
        }
        
        _active = false;
        
        // A show animation is stopped only if it drives the same property as the hide. Otherwise
        // it keeps running on its own property, and its completion is ignored because _active is
        // now false.
        if (ShowType == HideType || (IsMoveType(ShowType) && IsMoveType(HideType)))
        {
            if (_showCoroutine != null)
            {
                StopCoroutine(_showCoroutine);
            }
        }
        if (_hideCoroutine != null)
        {
            StopCoroutine(_hideCoroutine);
        }
        
        if (OnStartHide != null)
        {
            OnStartHide();
        }

        // An inactive or disabled component cannot start coroutines, so the hide is applied
        // instantly with the same events and callback rules.
        if (!isActiveAndEnabled)
        {
            InstantHide();
            
            if (OnHide != null)
            {
                OnHide();
            }

            if (_showNextAfterAnimation && onHideCallback != null)
            {
                onHideCallback();
            }
        }
        else
        {
            // Alpha hides fade to 0 and Scale hides shrink to zero, whereas Move hides travel to
            // _hidePosition.
            switch (HideType)
            {
                case HideSideType.Alpha:
                    _hideCoroutine = StartCoroutine(AlphaCoroutine(0, false, () =>
                    {
                        InstantHide();
                        
                        if (OnHide != null)
                        {
                            OnHide();
                        }

                        if (_showNextAfterAnimation && onHideCallback != null)
                        {
                            onHideCallback();
                        }
                    }));
                    break;
                case HideSideType.Scale:
                    _hideCoroutine = StartCoroutine(ScaleCoroutine(Vector3.zero, false, () =>
                    {
                        InstantHide();
                        
                        if (OnHide != null)
                        {
                            OnHide();
                        }

                        if (_showNextAfterAnimation && onHideCallback != null)
                        {
                            onHideCallback();
                        }
                    }));
                    break;
                case HideSideType.MoveTop:
                case HideSideType.MoveBottom:
                case HideSideType.MoveLeft:
                case HideSideType.MoveRight:
                    _hideCoroutine = StartCoroutine(MoveCoroutine(_hidePosition, false, () =>
                    {
                        // Unless ShowFromHide is set, the moving transform's position is set to
                        // _startPosition before InstantHide resets the state according to
                        // ShowType.
                        if (!ShowFromHide)
                        {
                            _screenMovingTransfrom.position = _startPosition;
                        }
                        
                        InstantHide();
                        
                        if (OnHide != null)
                        {
                            OnHide();
                        }

                        if (_showNextAfterAnimation && onHideCallback != null)
                        {
                            onHideCallback();
                        }
                    }));
                    break;
                default:
                    InstantHide();
                        
                    if (OnHide != null)
                    {
                        OnHide();
                    }

                    if (_showNextAfterAnimation && onHideCallback != null)
                    {
                        onHideCallback();
                    }
                    break;
            }
        }

        // Without ShowNextAfterAnimation the caller's callback fires here, right after the
        // animation has started, while the element is still visible.
        if (!_showNextAfterAnimation && onHideCallback != null)
        {
            onHideCallback();
        }
    }

    /// <summary>
    /// Runs once. For an element with a Canvas, its children are moved under a new RectTransform
    /// named MovingObject that is stretched to fill it. That child is animated, so all content
    /// moves while the Canvas itself stays in place.
    /// </summary>
    private void DetectIfScreenOnCanvas()
    {
        if (_initialized) return;
        // Activated so that components and layout can be read; it stays active until something
        // hides it.
        gameObject.SetActive(true);
        Canvas canvas = GetComponent<Canvas>();
        
        if (canvas != null)
        {
            // Children are collected into a list first because reparenting them while iterating
            // the transform would change the sequence being iterated.
            var selfTransforms = new System.Collections.Generic.List<Transform>();
            foreach (Transform tChild in transform)
            {
                selfTransforms.Add(tChild);
            }

            GameObject newGO = new GameObject("MovingObject");
            var newRect = newGO.AddComponent<RectTransform>();
            
            newRect.SetParent(transform);
            // Anchors of 0 to 1 with zero offsets make the wrapper exactly fill its parent, so its
            // zero anchoredPosition is the resting position.
            newRect.anchorMax = Vector2.one;
            newRect.anchorMin = Vector2.zero;
            newRect.offsetMin = Vector2.zero;
            newRect.offsetMax = Vector2.zero;
            newRect.sizeDelta = Vector2.zero;
            newRect.pivot = Vector2.one/2;
            newRect.anchoredPosition = Vector2.zero;

            newRect.localScale = Vector3.one;
            
            for (int i = 0; i < selfTransforms.Count; i++)
            {
                // Passing false for worldPositionStays keeps each child's local layout relative to
                // the new full-size wrapper.
                selfTransforms[i].SetParent(newRect, false);
            }

            // Forces a layout pass so the wrapper's rect has its real size before InitAnimations
            // reads rect.width and rect.height.
            Canvas.ForceUpdateCanvases();
                
            _screenMovingTransfrom = newRect;
        }
        else
        {
            _screenMovingTransfrom = transform;    
        }
        
        InitAnimations();
        
        _initialized = true;
    }

    /// <summary>
    /// Treats the current state as the shown state, so it must run while the element is in its
    /// shown layout; it then derives the hide and start positions from HideType and ShowType.
    /// </summary>
    private void InitAnimations()
    {
        _screenMovingRectTransfrom = _screenMovingTransfrom.GetComponent<RectTransform>();
        // The nearest CanvasScaler up the hierarchy supplies the canvas size for off-screen
        // positions; without one, camera pixel sizes are used instead.
        var parentScaler = _screenMovingTransfrom.GetComponentInParent<CanvasScaler>();
        
        if (_screenMovingRectTransfrom != null)
        {
            _showPosition = _screenMovingRectTransfrom.anchoredPosition;
        }
        else
        {
            _showPosition = _screenMovingTransfrom.position;
        }
        
        // Both begin as copies of the shown position, so only the axis a Move type changes
        // differs; Scale, Alpha and None leave them equal to it.
        _hidePosition = _showPosition;
        _startPosition = _showPosition;
        _showSize = _screenMovingTransfrom.localScale;

        RectTransform canvasRectTransfrom = null;
        if (parentScaler != null)
        {
            canvasRectTransfrom = parentScaler.GetComponent<RectTransform>();
        }
        
        _hidePosition = PositionByHideSide(canvasRectTransfrom, _screenMovingRectTransfrom, _hidePosition, HideType);
        _startPosition = PositionByHideSide(canvasRectTransfrom, _screenMovingRectTransfrom, _startPosition, ShowType);
    }

    /// <summary>
    /// Returns showPosition with one axis pushed off screen for Move types and leaves it unchanged
    /// for the others. Example with a 1080×1920 canvas and a full-size element: MoveTop gives y =
    /// 1920 + 1920 = 3840, MoveBottom y = -1920, MoveLeft x = -1080, MoveRight x = 1080 + 1080 =
    /// 2160.
    /// </summary>
    private Vector3 PositionByHideSide(RectTransform canvasRectTransform, RectTransform myTransform, Vector3 showPosition, 
        HideSideType type)
    {
        Vector3 newPos = showPosition;
        switch (type)
        {
            case HideSideType.MoveTop:
                if (canvasRectTransform == null || myTransform == null)
                {
                    // Fallback without a canvas size or RectTransform: 1.2 times the main camera's
                    // pixel height, so 1080 px gives 1296.
                    newPos.y = Camera.main.pixelHeight * 1.2f;
                }
                else
                {
                    newPos.y = canvasRectTransform.sizeDelta.y + myTransform.rect.height;
                }
                break;
            case HideSideType.MoveBottom:
                if (canvasRectTransform == null || myTransform == null)
                {
                    newPos.y = -Camera.main.pixelHeight*1.2f;
                }
                else
                {
                    newPos.y = -myTransform.rect.height;
                }

                break;
            case HideSideType.MoveLeft:
                if (canvasRectTransform == null || myTransform == null)
                {
                    newPos.x = -Camera.main.pixelWidth*1.2f;
                }
                else
                {
                    newPos.x = -myTransform.rect.width;
                }

                break;
            case HideSideType.MoveRight:
                if (canvasRectTransform == null || myTransform == null)
                {
                    newPos.x = Camera.main.pixelWidth*1.2f;
                }
                else
                {
                    newPos.x = canvasRectTransform.sizeDelta.x + myTransform.rect.width;
                }

                break;
            // Alpha has a side effect instead of a position: it finds or adds the CanvasGroup and
            // records its current alpha as the shown alpha. This runs for both HideType and
            // ShowType, so either one being Alpha is enough.
            case HideSideType.Alpha:
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                {
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }

                _startAlpha = _canvasGroup.alpha;
                break;

        }

        return newPos;
    }

    private bool IsMoveType(HideSideType type)
    {
        switch (type)
        {
            case HideSideType.MoveTop:
            case HideSideType.MoveBottom:
            case HideSideType.MoveLeft:
            case HideSideType.MoveRight:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Snaps to the fully shown state without changing the GameObject's active flag; callers that
    /// need it visible activate it first, as Show does.
    /// </summary>
    public void InstantShow()
    {
        if (gameObject == null)
        {
            return;
        }
        
        if (!_initialized)
        {
            DetectIfScreenOnCanvas();
        }
        
        _active = true;
        
        if (_showCoroutine != null)
        {
            StopCoroutine(_showCoroutine);
        }
        if (_hideCoroutine != null)
        {
            StopCoroutine(_hideCoroutine);
        }
        
        switch (ShowType)
        {
            case HideSideType.Alpha:
                _canvasGroup.alpha = _startAlpha;
                break;
            case HideSideType.Scale:
                _screenMovingTransfrom.localScale = _showSize;
                break;
            default:
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                }
                else
                {
                    _screenMovingTransfrom.position = _showPosition;
                }
                break;
        }
        
        // If the hide property differs from the show property, it is also reset to its shown
        // value, which undoes any partly finished hide on that property.
        if (ShowType != HideType) 
        {
            if (!IsMoveType(ShowType) || !IsMoveType(HideType))
            {    
                switch (HideType)
                {
                    case HideSideType.Alpha:
                        _canvasGroup.alpha = _startAlpha;
                        break;
                    case HideSideType.Scale:
                        _screenMovingTransfrom.localScale = _showSize;
                        break;
                    default:
                        if (_screenMovingRectTransfrom != null)
                        {
                            _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                        }
                        else
                        {
                            _screenMovingTransfrom.position = _showPosition;
                        }
                        break;
                }
            }
        }
    }
    
    /// <summary>
    /// Snaps to the hidden state that the next show starts from, then deactivates the GameObject.
    /// </summary>
    public void InstantHide()
    {
        if (gameObject == null)
        {
            return;
        }
        
        if (!_initialized)
        {
            DetectIfScreenOnCanvas();
        }
        
        _active = false;
        
        if (_showCoroutine != null)
        {
            StopCoroutine(_showCoroutine);
        }
        if (_hideCoroutine != null)
        {
            StopCoroutine(_hideCoroutine);
        }
        
        // Puts the ShowType property at its starting value: alpha 0, zero scale, or _startPosition
        // for Move and None.
        switch (ShowType)
        {
            case HideSideType.Alpha:
                _canvasGroup.alpha = 0;
                break;
            case HideSideType.Scale:
                _screenMovingTransfrom.localScale = Vector3.zero;
                break;
            default:
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = _startPosition;
                }
                else
                {
                    _screenMovingTransfrom.position = _startPosition;
                }
                break;
        }
        
        // A different hide property is put back to its shown value, so only the show property
        // starts from hidden. Example: ShowType Alpha with HideType MoveLeft leaves alpha at 0 and
        // the element at _showPosition.
        if (ShowType != HideType) 
        {
            if (!IsMoveType(ShowType) || !IsMoveType(HideType))
            {    
                switch (HideType)
                {
                    case HideSideType.Alpha:
                        _canvasGroup.alpha = _startAlpha;
                        break;
                    case HideSideType.Scale:
                        _screenMovingTransfrom.localScale = _showSize;
                        break;
                    default:
                        if (_screenMovingRectTransfrom != null)
                        {
                            _screenMovingRectTransfrom.anchoredPosition = _showPosition;
                        }
                        else
                        {
                            _screenMovingTransfrom.position = _showPosition;
                        }
                        break;
                }
            }
        }

        gameObject.SetActive(false);
    }
    
    //Метод для изменения позиций показа/скрытия анимации
    public void SetShowHidePosition(Vector3 showPosition, Vector3 hidePosition)
    {
        // The two-argument form makes the show start where the hide ends.
        _showPosition = showPosition;
        _hidePosition = hidePosition;
        _startPosition = hidePosition;
    }
    
    //Метод для изменения позиций начала/показа/скрытия анимации
    public void SetShowHidePosition(Vector3 showPosition, Vector3 startPosition, Vector3 hidePosition)
    {
        // Replaces the positions that InitAnimations computed; values are in anchoredPosition
        // units when the moving transform has a RectTransform, otherwise world units.
        _showPosition = showPosition;
        _hidePosition = hidePosition;
        _startPosition = startPosition;
    }
    
    /// <summary>
    /// Moves at a constant velocity of (target minus current) divided by ShowTime or HideTime. Each
    /// frame's step length is subtracted from the remaining distance, and the element snaps onto
    /// the target on the frame that would overshoot. Example: 1000 units over 0.5 s gives 2000
    /// units per second, about 33 units per frame at 60 fps, finishing in about 30 frames. Unscaled
    /// time keeps it running when Time.timeScale is 0.
    /// </summary>
    IEnumerator MoveCoroutine(Vector3 position, bool show, Action onEnd = null)
    {
        float distance;
        Vector3 speed;

        if (_screenMovingRectTransfrom != null)
        {
            distance = (position - (Vector3)_screenMovingRectTransfrom.anchoredPosition).magnitude;
            speed = (position - (Vector3)_screenMovingRectTransfrom.anchoredPosition)/(show ? ShowTime : HideTime);
        }
        else
        {
            distance = (position - _screenMovingTransfrom.position).magnitude;
            speed = (position - _screenMovingTransfrom.position)/(show ? ShowTime : HideTime);
        }
        
        

        // Starting already at the target skips the loop.
        while (distance > 0f)
        {
            var delta = speed*Time.unscaledDeltaTime;
            distance -= delta.magnitude;
            if (distance > 0f)
            {
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition += (Vector2)delta;
                }
                else
                {
                    _screenMovingTransfrom.position += delta;
                }
            }
            else
            {
                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = position;
                }
                else
                {
                    _screenMovingTransfrom.position = position;
                }
            }

            yield return null;
        }

        // Elastic overshoot: the amplitude starts at speed/(2π), shrinks linearly to zero over
        // ElasticTime and is applied along the travel direction as sin(2π·t), one cycle per
        // second. For 2000 units per second the first amplitude is about 318; with an ElasticTime
        // of 0.5 only the first half-cycle plays, pushing past the target and back. It stops once
        // the amplitude is 1 unit or below.
        if (Elastic && show)
        {
            float elasticTime = 0f;
            var amplitude = speed/(2*Mathf.PI);
            while (amplitude.magnitude > 1f)
            {
                elasticTime += Time.unscaledDeltaTime;

                if (elasticTime < ElasticTime)
                {
                    amplitude = speed/(2*Mathf.PI)*(1f - elasticTime/ElasticTime);
                }
                else
                {
                    amplitude = Vector3.zero;
                }

                if (_screenMovingRectTransfrom != null)
                {
                    _screenMovingRectTransfrom.anchoredPosition = position +
                                                                 amplitude*(Mathf.Sin(elasticTime*2*Mathf.PI));
                }
                else
                {
                    _screenMovingTransfrom.position = position +
                                                      amplitude*(Mathf.Sin(elasticTime*2*Mathf.PI));
                }

                yield return null;
            }
        }
        
        // A finished hide with ShowFromHide swaps the start and hide positions before onEnd, so
        // InstantHide already parks the element at the new start.
        if (!show && ShowFromHide)
        {
            Vector3 temp = _startPosition;
            _startPosition = _hidePosition;
            _hidePosition = temp;
        }
        
        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// Uses the same constant-rate scheme on CanvasGroup.alpha. Example: 0 to 1 over 0.5 s is 2 per
    /// second, about 0.033 per frame at 60 fps.
    /// </summary>
    IEnumerator AlphaCoroutine(float alpha, bool show, Action onEnd = null)
    {
        float distance;
        float speed;

        distance = Mathf.Abs(alpha-_canvasGroup.alpha);
        speed = (alpha - _canvasGroup.alpha)/(show ? ShowTime : HideTime);

        while (distance > 0)
        {
            float delta = speed*Time.unscaledDeltaTime;
            distance -= Mathf.Abs(delta);
            
            if (distance > 0)
            {
                _canvasGroup.alpha += delta;
            }
            else
            {
                _canvasGroup.alpha = alpha;
            }

            yield return null;
        }

        if (Elastic && show)
        {
            float elasticTime = 0f;
            var amplitude = speed/(2*Mathf.PI);
            // The scalar amplitude starts at about 0.32 in that example, and the wobble ends once
            // it is 0.001 or below. A negative amplitude, where alpha fell toward the target,
            // skips the wobble entirely.
            while (amplitude > 0.001f)
            {
                elasticTime += Time.unscaledDeltaTime;

                if (elasticTime < ElasticTime)
                {
                    amplitude = speed/(2*Mathf.PI)*(1f - elasticTime/ElasticTime);
                }
                else
                {
                    amplitude = 0;
                }

                _canvasGroup.alpha =  alpha + amplitude*(Mathf.Sin(elasticTime*2*Mathf.PI));
                yield return null;
            }

            // Snaps to the exact target after the wobble.
            _canvasGroup.alpha = alpha;
        }

        if (onEnd != null)
        {
            onEnd();
        }
    }
    
    /// <summary>
    /// Uses the same constant-rate scheme on the moving transform's localScale; a Scale hide
    /// targets Vector3.zero and a show targets _showSize.
    /// </summary>
    IEnumerator ScaleCoroutine(Vector3 scale, bool show, Action onEnd = null)
    {
        float distance;
        Vector3 speed;

        distance = (scale - _screenMovingTransfrom.localScale).magnitude;
        speed = (scale - _screenMovingTransfrom.localScale)/(show ? ShowTime : HideTime);

        while (distance > 0)
        {
            var delta = speed*Time.unscaledDeltaTime;
            distance -= delta.magnitude;

            if (distance > 0)
            {
                _screenMovingTransfrom.localScale += delta;
            }
            else
            {
                _screenMovingTransfrom.localScale = scale;
            }

            yield return null;
        }

        if (Elastic && show)
        {
            float elasticTime = 0f;
            var amplitude = speed/(2*Mathf.PI);
            // The wobble ends once the amplitude magnitude is 0.01 or below, with no final snap
            // afterwards.
            while (amplitude.magnitude > 0.01f)
            {
                elasticTime += Time.unscaledDeltaTime;

                if (elasticTime < ElasticTime)
                {
                    amplitude = speed/(2*Mathf.PI)*(1f - elasticTime/ElasticTime);
                }
                else
                {
                    amplitude = Vector3.zero;
                }

                _screenMovingTransfrom.localScale =  scale + amplitude*(Mathf.Sin(elasticTime*2*Mathf.PI));
                yield return null;
            }
        }

        if (onEnd != null)
        {
            onEnd();
        }
    }
}
