using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dordevel;

/// <summary>
/// Визуализация нажатия кнопок с анимацией и изменением цвета.
/// </summary>
public class AnimatedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	/// <summary>
	/// Вызывается при нажатии на кнопку
	/// </summary>
	public UnityEvent OnClick;
	/// <summary>
	/// Получать все изображения дочерних объектов и менять их цвета
	/// </summary>
	public bool AutoGetImages;
	/// <summary>
	/// Получать автоматически текст у дочерних и менять его цвет
	/// </summary>
	public bool AutoGetText;
	/// <summary>
	/// Изображения для изменения цвета
	/// </summary>
	public Image[] ColoredImages;
	/// <summary>
	/// Текст для изменения цвета
	/// </summary>
	public Text[] ColoredText;
	/// <summary>
	/// Изображения которые будут краситься в другие цвета
	/// </summary>
	public Image[] ColoredImagesSecondary;
	/// <summary>
	/// Цвет кнопки по умолчанию
	/// </summary>
	public Color DefaultColor = Color.white;
	/// <summary>
	/// Цвет кнопки в нажатом состоянии
	/// </summary>
	public Color PressedColor = Color.white;
	/// <summary>
	/// Цвет дополнительных кнопок в состоянии по умолчанию
	/// </summary>
	public Color DefaultColorSecondary = Color.white;
	/// <summary>
	/// Цвет дополнительных кнопок в нажатом состоянии
	/// </summary>
	public Color PressedColorSecondary = Color.white;
	/// <summary>
	/// Время за которое меняется цвет
	/// </summary>
	public float ColorChangeSpeed = 0.5f;
	/// <summary>
	/// Кнопка возвращается по умолчанию если отпустить палец
	/// </summary>
	public bool ReturnOnRelease;

	/// <summary>
	/// Цвет когда кнопка не активна
	/// </summary>
	public Color DisableColor = Color.grey;
	/// <summary>
	/// Цвет дополнительной кнопки когда default кнопка не активна
	/// </summary>
	public Color DisableColorSecondary = Color.grey;
	/// <summary>
	/// Использует ли эта кнопка spine
	/// </summary>
	public bool UseSpine;
	/// <summary>
	/// Компонент spine 
	/// </summary>
	public SkeletonGraphic SpineGraphic;
	/// <summary>
	/// Название spine анимации при нажатии на кнопку
	/// </summary>
	public string PressSpineAnimationName;
	/// <summary>
	/// Название spine анимации при возвращении кнопки в стандартное состояние
	/// </summary>
	public string ReleaseSpineAnimationName;
	
	/// <summary>
	/// Click plays the click sound only while this is set.
	/// </summary>
	public bool PlaySoundClick = true;
	
	private List<Image> _images;
	private List<Text> _texts;
	private Timer _showTimer;
	private Color _startColor;
	private Color _startColorSecondary;
	private string _startSpineAnimation;
  private bool _initialized = false;
  private string _currentAnimation;
  private bool _pressed;
	private Button _button;
  private bool _interactable = true;
	
	public bool interactable
	{
		get { return _interactable; }
		set
		{
			// Init first, so the setter also works on a button whose Awake has not run yet.
			this.Init();
			_interactable = value;
			this.SetInteractable(value);
		}
	}

	private void Awake()
	{
    Init();
	}

  public void Init()
  {
    // Awake and the interactable setter both call Init; the flag makes every call after the first
    // do nothing.
    if (_initialized)
    {
      return;
    }
    //Получаем цветные объекты
    if (AutoGetImages)
    {
      // GetComponentsInChildren includes this object's own Image; ColoredImages are added after,
      // even if already listed.
      _images = GetComponentsInChildren<Image>().ToList();
    }
    else
    {
      _images = new List<Image>();
    }
    if (ColoredImages != null)
    {
      for (int i = 0; i < ColoredImages.Length; i++)
      {
        _images.Add(ColoredImages[i]);
      }
    }
    //Получаем текст
    if (AutoGetText)
    {
      _texts = GetComponentsInChildren<Text>().ToList();
    }
    else
    {
      _texts = new List<Text>();
    }
    if (ColoredText != null)
    {
      for (int i = 0; i < ColoredText.Length; i++)
      {
        _texts.Add(ColoredText[i]);
      }
    }
    //Задаем кнопке основной цвет
    SetColorToImages(DefaultColor);
    //Для spine анимаций
    if (UseSpine)
    {
      if (SpineGraphic == null)
      {
        SpineGraphic = GetComponentInChildren<SkeletonGraphic>();
      }
      if (SpineGraphic != null)
      {
        SpineGraphic.Initialize(false);
        _startSpineAnimation = SpineGraphic.startingAnimation;
        _currentAnimation = _startSpineAnimation;
      }
    }
    // The listener is added once, when the Button is first taken or added.
    if (_button == null)
    {
      _button = GetComponent<Button>();
      if (_button == null)
      {
        _button = gameObject.AddComponent<Button>();
      }

      // Transition None leaves the Button's colors alone, so only this component tints.
      _button.transition = Selectable.Transition.None;
      _button.onClick.AddListener(this.Click);
    }

    _pressed = false;
    _initialized = true;
  }

  private void Drop()
	{
		//Не ставим по умолчанию сразу, а то не увидим как кнопку передвигают, потом все равно сбрасывается
		if (!ReturnOnRelease) return;
		SetRelease();
	}

	public void SetPress()
	{
		StartColorChange(PressedColor, PressedColorSecondary);
		//Проигрываем анимацию нажатия кнопки если spine
		if (UseSpine && SpineGraphic != null && _currentAnimation != PressSpineAnimationName)
		{
			SpineGraphic.AnimationState.SetAnimation(0, PressSpineAnimationName, false);
			_currentAnimation = PressSpineAnimationName;
		}
		_pressed = true;
	}

	public void SetRelease()
	{
		StartColorChange(DefaultColor, DefaultColorSecondary);
		//Проигрываем анимацию возвращения кнопки если spine
		if (UseSpine && SpineGraphic != null && _currentAnimation != ReleaseSpineAnimationName)
		{
			SpineGraphic.AnimationState.SetAnimation(0, ReleaseSpineAnimationName, false);
			_currentAnimation = ReleaseSpineAnimationName;
		}
		_pressed = false;
	}

	public void SetColor(Color color, Color secondaryColor)
	{
		StartColorChange(color, secondaryColor);
	}

	/// <summary>
	/// Tints from the current color of the first image, or the first text; with neither, nothing
	/// changes, secondary images included.
	/// </summary>
	private void StartColorChange(Color color, Color secondaryColor)
	{
		//Убиваем предыдущий показ если есть
		if (_showTimer != null)
			_showTimer.Stop();
		//Получаем цвет изображения
		if (_images.Count > 0)
			_startColor = _images[0].color;
		else if (_texts.Count > 0)
			_startColor = _texts[0].color;
		else
			return;
		//Получаем цвет дополнительных кнопок
		if (ColoredImagesSecondary != null && ColoredImagesSecondary.Length > 0)
			_startColorSecondary = ColoredImagesSecondary[0].color;
		//Сдвигаем по времени
		_showTimer = Timer.StartTimer(ColorChangeSpeed,
			() =>
			{
				SetColorToImages(color);
				SetColorToSecondaryImages(secondaryColor);
				_showTimer = null;
			},
			true,
			x =>
			{
				// At x = ColorChangeSpeed colors are the start ones, at x = 0 the target; the end
				// callback sets the target exactly.
				SetColorToImages(Color.Lerp(color, _startColor, x / ColorChangeSpeed));
				SetColorToSecondaryImages(Color.Lerp(secondaryColor, _startColorSecondary, x / ColorChangeSpeed));
			});
	}

	private void SetColorToImages(Color color)
	{
		for (int i = 0; i < _images.Count; i++)
			_images[i].color = color;

		for (int i = 0; i < _texts.Count; i++)
			_texts[i].color = color;
	}

	private void SetColorToSecondaryImages(Color color)
	{
		if (ColoredImagesSecondary == null)
			return;

		for (int i = 0; i < ColoredImagesSecondary.Length; i++)
			ColoredImagesSecondary[i].color = color;

	}

	#region IPointerHandlers

	//Тычок на кнопку
	public void OnPointerDown(PointerEventData eventData)
	{
		// A button that is not interactable ignores press, release and click.
		if (!_interactable)
			return;
		SetPress();
	}

	//Отпускание на кнопку
	public void OnPointerUp(PointerEventData eventData)
	{
		if (!_interactable)
			return;
		Drop();
		// _pressed is cleared even when ReturnOnRelease is off and the pressed look stays.
		_pressed = false;
	}

	#endregion
	//Вызывает вызов эвента при нажатии
	public void Click()
	{
		if (!_interactable)
			return;
		if (OnClick != null)
			OnClick.Invoke();
		if (PlaySoundClick)
			SoundManager.PlayClick();
	}
	//Сбрасывает на дефолтное состояние
	public void Reset()
	{
		if (_showTimer != null)
			_showTimer.Stop();
		SetColorToImages(DefaultColor);
		SetColorToSecondaryImages(DefaultColorSecondary);
		//Сбрасываем spine анимацию если используется spine
		if (UseSpine && SpineGraphic != null)
		{
			// timeScale back to 1 before the starting animation is played again.
			SpineGraphic.timeScale = 1f;
			SpineGraphic.AnimationState.SetAnimation(0, _startSpineAnimation, false);
			_currentAnimation = _startSpineAnimation;
		}
	}
	/// <summary>
	/// Установка кнопки активной/не активной
	/// </summary>
	private void SetInteractable(bool value)
	{
		//Сбрасываем положение кнопки если неактивна
		Reset();
		if (value == false)
		{
			SetColor(DisableColor, DisableColorSecondary);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Leaving clears only the flag; colors stay until release or reset.
		_pressed = false;
	}

	private void OnEnable()
	{
		//Если уже висят без анимации
		if (_pressed)
		{
			SetPress();
		}
		else
		{
			SetRelease();
		}
	}
}
