/*
 * While Active, replays the attached Animation every delay seconds, adding up frame time. Show
 * sets a new interval and restarts the count, and Hide stops the replays without resetting the
 * count.
 */
using UnityEngine;

public class AnimationWithDelay : MonoBehaviour 
{
	public bool Active;

	[SerializeField]
	private float delay = 10.0f;

	private Animation animation;
	private float currentTime;

	private void Awake()
	{
		animation = GetComponent<Animation>();
	}
	private void Update()
	{
		if (!Active)
		{
			return;
		}

		currentTime += Time.deltaTime;
		if (currentTime >= delay)
		{
			animation.Play();	
			currentTime = 0;
		}
	}
	public void Show(float delay)
	{
		this.delay = delay;
		currentTime = 0;
		Active = true;
	}
	public void Hide()
	{
		Active = false;
	}

}
