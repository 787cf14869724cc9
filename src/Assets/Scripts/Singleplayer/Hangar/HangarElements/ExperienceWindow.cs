/*
 * Animates the experience gained since the last hangar visit and applies any level-ups. The first
 * Init in a session silently converts surplus experience into levels and records the remainder in
 * the static _lastExp. Later Inits compute the gain since then and, if it is positive, start
 * ShowCounter. ShowCounter plays a star-flight sequence that fills the bar. If the gain reaches
 * the next level, the sequence's completion raises the level, shows the level-up window and passes
 * ShowCounter on for the rest. The final round updates experience and _lastExp, hides the window
 * and fires OnHide once.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceWindow : MonoBehaviour {
    #region static level values
    private static bool _initialized = false;
    private static float _lastExp = 0f;
    #endregion

    #region ref
    public Text ExpCount;
    public Image LevelFill;
    public Text LevelText;
    public Text HeadText;

    public Transform[] Stars;
    #endregion

    private float _expToLevel;
    private SFloat _deltaExp;
    private Sequence _currentSequence;
    private Sequence _starWaveSequence;

    private bool _isLevelUpped = false;
    private Color _expBarFillBaseColor;

    private bool _active = true;
    public bool isActive { get { return _active; } }
    private LevelUpWindow levelUpWindow;

    public Action OnHide;
    
    public void Init () {
        _expBarFillBaseColor = LevelFill.color;
        _expToLevel = Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);
        _isLevelUpped = false;

        // first level init (in hangar)
        if (_initialized)
        {
            LevelText.text = Localizator.s("Lv") + ". " + StaticData.PlayerParams.Level;
            // _deltaExp is the experience gained since _lastExp was recorded; for example, 350 now
            // minus 200 recorded gives 150.
            _deltaExp = new SFloat(PlayerInfo.Get(PlayerInfo.Param.Experience) - _lastExp);
            LevelFill.fillAmount = _lastExp / _expToLevel;

            // initial animation when entering to hangar 
            if (_deltaExp.Value > 0)
            {
                ExpCount.text = _deltaExp.Value.ToString("F0");
                gameObject.SetActive(true);

                ShowCounter();
            }
            else
                Hide();
        }
        else
        {
            // The loop handles several levels at once. With 250 experience and 100 then 120
            // needed, it ends two levels up with 30 left, provided the next level needs more than
            // 30.
            while (PlayerInfo.Check(PlayerInfo.Param.Experience, _expToLevel))
            {
                StaticData.PlayerParams.Level++;
                PlayerInfo.Add(PlayerInfo.Param.Experience, -_expToLevel);
                AmplitudeParams.RefreshLevel();
                _expToLevel = Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);

                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.LevelGained, 1);
            }

            LevelText.text = Localizator.s("Lv") + ". " + StaticData.PlayerParams.Level;
            _lastExp = PlayerInfo.Get(PlayerInfo.Param.Experience);
            LevelFill.fillAmount = _lastExp / _expToLevel;
            _initialized = true;
            Hide();
        }
        StaticData.Save();
    }

    public void ShowCounter()
    {
        // Kill(true) completes the previous sequence, so its callbacks run before the new one
        // starts.
        if (_currentSequence != null)
            _currentSequence.Kill(true);

        HeadText.text = Localizator.s("levelinfo").ToUpper() + " " + StaticData.PlayerParams.Level;

        if (_deltaExp.Value < 1f)
            Hide();

        //check level up
        if(_deltaExp.Value >= _expToLevel - _lastExp)
        {
            // For example, with 80 of 100 recorded and 50 gained, tmpDelta is 20 and 30 is left
            // over for the next round.
            float tmpDelta = _expToLevel - _lastExp;

            InitStars(1f);
            _currentSequence.OnComplete(() =>
            {
                //level up!
                StaticData.PlayerParams.Level++;
                AmplitudeParams.RefreshLevel();
                PlayerStatsCounter.AddStat(PlayerStatsCounter.StatType.LevelGained, 1);

                StartStarWaveSequence(StaticData.PlayerParams.Level);

                // Experience is zeroed because the remaining gain is held in _deltaExp and is
                // added back only when the final round completes.
                PlayerInfo.Set(PlayerInfo.Param.Experience, 0);
                _isLevelUpped = true;

                _deltaExp.Value -= tmpDelta;
                _lastExp = 0;
                _expToLevel = Constants.ExpToLevel(StaticData.PlayerParams.Level + 1);
                LevelFill.fillAmount = 0f;
                LevelText.text = Localizator.s("Lv") + ". " + StaticData.PlayerParams.Level;

                if (levelUpWindow == null)
                {
	                levelUpWindow = Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/Hungar/LevelWindow")).GetComponent<LevelUpWindow>();
	                levelUpWindow.Init(false);
                }
                
                // ShowCounter is handed to the level-up window as a callback, so the remaining
                // gain is animated from there.
                levelUpWindow.Show(ShowCounter);
                LevelFill.color = _expBarFillBaseColor;                                
            });
            _currentSequence.Play();
        }            
        else if (_deltaExp.Value > 0)
        {
            // After a level-up, the bar target is only the leftover gain, since experience was
            // zeroed; otherwise current experience already includes the gain.
            InitStars((_isLevelUpped ? _deltaExp.Value : PlayerInfo.Get(PlayerInfo.Param.Experience)) / _expToLevel);
            _currentSequence.OnComplete(() =>
            {
                Hide();
                // Only after a level-up does stored experience lack the gain, so it is added back
                // here.
                if (_isLevelUpped)
                    PlayerInfo.Add(PlayerInfo.Param.Experience, _deltaExp.Value);
                _deltaExp.Value = 0;
                _lastExp = PlayerInfo.Get(PlayerInfo.Param.Experience);
                LevelFill.fillAmount = _lastExp / _expToLevel;
                LevelText.text = Localizator.s("Lv") + ". " + StaticData.PlayerParams.Level;

                if (StaticData.PlayerParams.Level > 3)
                    RateUsWindow.ShowStatic();

                LevelFill.color = _expBarFillBaseColor;
            });
            _currentSequence.Play();
        }
        else
            Hide();
        StaticData.Save();
    }

    private void StartStarWaveSequence(int level)
    {
        if (_starWaveSequence != null)
            _starWaveSequence.Kill(true);

        _starWaveSequence = DOTween.Sequence();
        _starWaveSequence.Append(DOVirtual.DelayedCall(0.1f, ()=>
        {
            LevelText.text = Localizator.s("Lv") + ". " + level;
        }, true));
        _starWaveSequence.AppendInterval(0.1f);
        _starWaveSequence.AppendInterval(0.2f);
        _starWaveSequence.OnComplete(()=> 
        {
            LevelText.text = Localizator.s("Lv") + ". " + level;
        });
        _starWaveSequence.SetUpdate(true);
        _starWaveSequence.Play();
    }

    public void StopShow()
    {
        if (_currentSequence != null)
            _currentSequence.Kill(true);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
        _active = false;
        
        if (OnHide != null)
        {
            OnHide();
            // Cleared after one call, so each assigned handler runs at most once.
            OnHide = null;
        }
    }

	private void InitStars(float fillValue)
	{
        // Builds the sequence but does not play it; callers attach OnComplete and then call Play.
        _currentSequence = DOTween.Sequence();
        _currentSequence.AppendInterval(0.2f);

        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].localPosition = Vector3.zero;
            Stars[i].localScale = Vector3.zero;
            Stars[i].gameObject.SetActive(true);            
            Sequence s = DOTween.Sequence();
			int index = i; //delegate capture
			// Each star first flies out to a random offset within 200 units, then to the bar's
			// position while shrinking to zero.
			Vector3 startPos = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f), 0f);
            // Move time scales with distance. The farthest corner, about 283 units, takes about
            // 0.5 seconds and leaves 0.5 for the flight in.
            float tMove = startPos.magnitude * 0.00176678f;
            float scale = UnityEngine.Random.Range(0.65f, 1.2f);

            s.Append(Stars[index].DOLocalMove(startPos, tMove));
            s.Join(Stars[index].DOScale(scale * 1.1f, tMove));
            s.Append(Stars[index].DOMove(LevelFill.transform.position, 1f - tMove).SetEase(Ease.InOutQuad));
            s.Join(Stars[index].DOScale(0f, 1f - tMove).SetEase(Ease.InOutQuad));
            s.OnComplete(() => {
                Stars[index].gameObject.SetActive(false);
            });

            // The first star's sequence is appended after the 0.2 second delay and the rest are
            // joined to it, so all stars fly together.
            if (i == 0)
                _currentSequence.Append(s);
            else
                _currentSequence.Join(s);
        }

        // After the stars arrive, the bar flashes white while filling to fillValue, then fades
        // back to its base color.
        _currentSequence.Append(LevelFill.DOColor(Color.white, 0.5f));
        _currentSequence.Join(LevelFill.DOFillAmount(fillValue, 0.5f));

        _currentSequence.Append(LevelFill.DOColor(_expBarFillBaseColor, 0.5f));
    }
}
