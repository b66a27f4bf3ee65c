/*
 * A pressed object is drawn on TouchBackground.TopLayer and, while dragged, moves toward the
 * pointer. On release it snaps to the x and y that TouchBackground.ClosestMovable returns and
 * keeps its z.
 */
using UnityEngine;

public class Draggable : MBehaviour
{
	public Collider collider;
	public float Rebounce = 3f;

	public float MaxSpeed = 1f;
	public SpriteRenderer[] sprites = new SpriteRenderer[0];

	public bool NonStackable;
	public bool CanDropOnNonStackable;

	private Vector3 destination;
	private bool dragged;
	private int oriLayer;

	private bool pickedUp;
	public bool isDragged{ get { return pickedUp; } }

	public void InitLayer(int layer)
	{
		foreach (SpriteRenderer sprite in sprites)
		{
			sprite.sortingLayerID = layer;
		}
	}

	void Awake()
	{
		// Only stackable objects record their starting layer, so only they get it back on release.
		if (!NonStackable && sprites.Length > 0)
		{
			oriLayer = sprites[0].sortingLayerID;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		if (NonStackable)
		{
			TouchBackground.AddNonStackable(this);
		}
	}

	void Update()
	{
		if (dragged)
		{
			// ClampMagnitude caps each step: with MaxSpeed 1 at 60 frames per second it moves at
			// most about 0.017 units per frame.
			transform.position += Vector3.ClampMagnitude(destination-transform.position, MaxSpeed*Time.deltaTime);
		}
	}
	
	void OnPress(bool pressed)
	{
		if (!pressed)
		{
			dragged = false;
			pickedUp = false;

			if (!NonStackable)
			{
				foreach (SpriteRenderer sprite in sprites)
				{
					sprite.sortingLayerID = oriLayer;
				}
			}

			Vector3 d = CanDropOnNonStackable ? TouchBackground.ClosestMovable(transform.position, Rebounce) : TouchBackground.ClosestMovable(this, transform.position, Rebounce);
			transform.position = new Vector3(d.x, d.y, transform.position.z);
		}
		else
		{
			pickedUp = true;
			foreach (SpriteRenderer sprite in sprites)
			{
				sprite.sortingLayerID = TouchBackground.TopLayer;
			}
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		destination = TouchBackground.WorldPoint(transform.position.z);

		dragged = true;


	}
}
