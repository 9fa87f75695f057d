/*
 * Drives an enemy that waits hidden, slides into view when the Ball comes within range, sways side
 * to side, and dives when the player touches its trigger. Update runs a three-state machine
 * (WaitingInAmbush, Patrol, Attack) that moves only the "Dragon Sprite" child. OnTriggerEnter is
 * the only way into Attack, and Attack hands back to Patrol once its timer passes 1. A separate
 * timer cycles the sprite image, whatever the state.
 */
using UnityEngine;

public class DragonAI : MonoBehaviour
{
	public Sprite idle1;
	public Sprite idle2;

	public Sprite attack1;
	
	public AudioClip attackSound;
	
	/// <summary>
	/// Measured between the Ball's world position and this object's. The Gizmos draw it as a wire
	/// sphere.
	/// </summary>
	public float appearTriggerDistance = 10f;

	/// <summary>
	/// Only AttacksTargetSpot differs in the code below; the other two both aim at where the player
	/// was when the trigger was touched.
	/// </summary>
	public enum AttackMode { AttacksTargetSpot, AttacksWhereYouWere, AttacksWhereYouWillBe}
	public AttackMode attackMode;
	
	/// <summary>
	/// Seconds the entrance takes. Patrol and WaitingInAmbush both divide by it, so it must be
	/// nonzero.
	/// </summary>
	public float appearTime = 2.5f;
	
	/// <summary>
	/// The sway advances one radian per patrolTime seconds, so a full left-right cycle takes 2π ×
	/// 2.5 ≈ 15.7 s.
	/// </summary>
	private float patrolTime = 2.5f;
	private Vector3 currentTarget;
	
	/// <summary>
	/// Seconds the dive takes. attackTimer grows by deltaTime divided by this, from 0 to just past
	/// 1.
	/// </summary>
	public float totalDiveTime;
	
	public AnimationCurve dropAnimation;
	public AnimationCurve swoopAnimation;
	public AnimationCurve appearAnimationY;
	public AnimationCurve appearAnimationX;
	
	private GameObject spriteGO;
	private SpriteRenderer sprite;
	
	/// <summary>
	/// Local offset the sprite enters from. A curve value of 1 puts it here, and 0 puts it at the
	/// sprite's starting local position.
	/// </summary>
	public Vector3 appearFromPosition;
	
	/// <summary>
	/// Half the sway span: the sprite's local X swings up to 10 units either side of the orbit
	/// centre.
	/// </summary>
	private float patrolWidth = 10f;
	
	public enum State { WaitingInAmbush, Patrol, Attack }
	public State currentState;
	
	private float appearTimer;
	private float sinCounter;
	
	private Vector3 desiredPosition;
	private Vector3 originalPoisition;
	
	private Vector3 attackStartPos;
	private float attackTimer;
	
	private float idleTimer;
	private float idleTime =  2f;
	
	private Transform target;
	private GameObject player;

	/// <summary>
	/// Requires a "Dragon Sprite" child with a SpriteRenderer. The "Target" child is optional, but
	/// without an object named Ball the ambush never ends.
	/// </summary>
	private void Start ()
	{
		currentState = State.WaitingInAmbush;
		appearTimer = 0f;
		
		target = transform.FindChild("Target");
		if (target != null && attackMode == AttackMode.AttacksTargetSpot)
		{
			currentTarget = target.position;
		}
		
		spriteGO = transform.FindChild("Dragon Sprite").gameObject;
		sprite = spriteGO.GetComponent<SpriteRenderer>();
		originalPoisition = spriteGO.transform.localPosition;
		
		player = GameObject.Find("Ball");
	}
	
	private void Update ()
	{
		idleTimer += Time.deltaTime;
		// Cycles idle1 → idle2 → attack1 → idle1. Elsewhere idleTimer is set to idleTime, and
		// because this test is strictly greater, the cycle then advances on the next frame.
		if (idleTimer > idleTime)
		{
			if (sprite.sprite == idle1)
			{
				sprite.sprite = idle2;
			}
			else if (sprite.sprite == idle2)
			{
				sprite.sprite = attack1;
			}
			else
			{
				sprite.sprite = idle1;
			}
			idleTimer = 0f;
			idleTime = Random.Range(1.8f, 2.4f);
		}
		
		switch (currentState)
		{
		case State.Patrol:
			// appearTimer grows only in Patrol and is capped at appearTime, so after the entrance
			// fraction stays at 1.
			if (appearTimer < appearTime)
			{
				appearTimer += Time.deltaTime;
				if (appearTimer> appearTime)
				{
					appearTimer = appearTime;				
				}
			}
			
			float fraction = appearTimer / appearTime;
			
			float x = appearAnimationX.Evaluate(fraction);
			float y = appearAnimationY.Evaluate(fraction);
			
			
			// X and Y blend by their curve values, Z linearly by fraction. For example, with
			// appearFromPosition.z 10 and an original z of 0, fraction 0.5 gives z 5.
			Vector3 orbitCentre = new Vector3( appearFromPosition.x*x + originalPoisition.x*(1f-x), appearFromPosition.y*y + originalPoisition.y*(1f-y), appearFromPosition.z*(1f-fraction) + originalPoisition.z*fraction);
			
			sinCounter += Time.deltaTime / patrolTime;
			
			desiredPosition = new Vector3(Mathf.Sin(sinCounter)*patrolWidth, 0f, 0f) + orbitCentre;
			
			spriteGO.transform.localPosition = desiredPosition;
			
			// Cosine is the slope of the sine sway, so flipping the X scale by its sign follows
			// the direction of travel.
			float sinSign = Mathf.Sign(Mathf.Cos(sinCounter));
			
			if (sinSign == 0f)
			{
				sinSign = 1f;
			}
			
			spriteGO.transform.localScale = new Vector3(sinSign,1f,1f);
			break;
		case State.WaitingInAmbush:
		default:
			
			if (player != null)
			{
				Vector3 playerPos = player.transform.position;
				
				float distance = Vector3.Distance(playerPos, transform.position);
				
				// The state changes, but this frame still places the sprite at its ambush spot;
				// Patrol movement starts next frame.
				if (distance < appearTriggerDistance)
				{
					currentState = State.Patrol;
				}
			}
			
			// appearTimer is still 0 here after Start, so the sprite holds the curves' start
			// values.
			float x1 = appearTimer / appearTime;
			
			float x2 = appearAnimationX.Evaluate(x1);
			float y2 = appearAnimationY.Evaluate(x1);
			
			
			desiredPosition = new Vector3( appearFromPosition.x*x2 + originalPoisition.x*(1f-x2), appearFromPosition.y*y2 + originalPoisition.y*(1f-y2), appearFromPosition.z*(1f-x1) + originalPoisition.z*x1);
			
			spriteGO.transform.localPosition = desiredPosition;
			
			break;
		case State.Attack:
			attackTimer += Time.deltaTime / totalDiveTime;
			// The position below is still computed this frame with attackTimer above 1. The next
			// Patrol frame snaps the sprite back onto its local sway path.
			if (attackTimer > 1f)
			{
				currentState = State.Patrol;
				idleTimer = idleTime;
			}
			
			float xAttack = dropAnimation.Evaluate(attackTimer);
			float zAttack = swoopAnimation.Evaluate(attackTimer);
			
			Vector3 diff1 = new Vector3(currentTarget.x - attackStartPos.x, currentTarget.y - attackStartPos.y, 0f);
			Vector3 diff2 = new Vector3(0f, 0f, currentTarget.z - attackStartPos.z);
			
			// Works in world space, unlike the other states. Vector3.Lerp clamps t to 0–1. With
			// start (0,5,0), target (2,0,4), drop 0.5 and swoop 0.25, the sprite is at (1,2.5,1).
			spriteGO.transform.position = attackStartPos + Vector3.Lerp(Vector3.zero, diff1, xAttack) + Vector3.Lerp(Vector3.zero, diff2, zAttack);
			
			break;
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			// Touches during the ambush or a running dive are ignored, so a dive cannot restart
			// midway.
			if (currentState == State.Patrol)
			{
				currentState = State.Attack;
				attackTimer = 0f;
				
				// In AttacksTargetSpot mode with a Target child, currentTarget keeps the spot read
				// in Start.
				if (target == null || attackMode != AttackMode.AttacksTargetSpot)
				{
					currentTarget = other.transform.position;
				}
				if (target != null)
				{
					// Outside the target-spot mode the dive keeps the ball's X and Z but takes its
					// height from the Target child when there is one.
					currentTarget.y = target.position.y;
				}
				
				attackStartPos = spriteGO.transform.position;
				
				// Needs an AudioSource on this object.
				GetComponent<AudioSource>().PlayOneShot(attackSound);
				
				idleTimer = idleTime;
			}
		}
	}
	
	/// <summary>
	/// Draws the trigger radius and the entrance offset, measured from this object's position.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(transform.position, appearTriggerDistance);
		
		Gizmos.DrawLine(transform.position, transform.position + appearFromPosition);
		Gizmos.DrawSphere(transform.position + appearFromPosition, 0.3f);
	}
}
