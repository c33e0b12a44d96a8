/*
 * Base class that looks up common sibling components on first use and keeps the references for
 * later calls. Each getter tests its field with Unity's object truth check, so a missing or
 * destroyed component is looked up again on the next access.
 */
using UnityEngine;

public abstract class CacheBehaviour : MonoBehaviour
{
	private Animation _cachedAnimation;
	private AudioSource _cachedAudio;
	private Collider2D _cachedCollider2D;
	private Renderer _cachedRenderer;
	private Rigidbody2D _cachedRigidbody2D;
	private Transform _cachedTransform;

	public Animation cachedAnimation
	{
		get 
		{
			return _cachedAnimation ? _cachedAnimation : _cachedAnimation = GetComponent<Animation>();
		}
	}

	public AudioSource cachedAudio
	{
		get 
		{
			return _cachedAudio ? _cachedAudio : _cachedAudio = GetComponent<AudioSource>();
		}
	}

	public Collider2D cachedCollider2D
	{
		get 
		{
			return _cachedCollider2D ? _cachedCollider2D : _cachedCollider2D = GetComponent<Collider2D>();
		}
	}

	public Renderer cachedRenderer
	{
		get 
		{
			return _cachedRenderer ? _cachedRenderer : _cachedRenderer = GetComponent<Renderer>();
		}
	}

	public Rigidbody2D cachedRigidbody2D
	{
		get 
		{
			return _cachedRigidbody2D ? _cachedRigidbody2D : _cachedRigidbody2D = GetComponent<Rigidbody2D>();
		}
	}

	public Transform cachedTransform
	{
		get 
		{
			// The Transform is always present, so after the first call this returns the cached
			// reference.
			return _cachedTransform ? _cachedTransform : _cachedTransform = GetComponent<Transform>();
		}
	}
}
