/*
 * Steers a pooled 2D object toward a target as a homing projectile. StartMove resets the speed and
 * turn limits, caches the target's collider and transform, and starts MoveUpdate. Each frame,
 * MoveUpdate turns the object by a clamped angle from GetTheta and drives its Rigidbody2D along
 * its up axis. When the colliders touch, the object goes back to ObjectPool and is stopped, and
 * the callback receives the hit position and hitEffectPrefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MoveObjBase : MonoBehaviour
{
	public Rigidbody2D	rigidbody2D;
	public CircleCollider2D selfCol;
	public Transform	selfTransform;

	public GameObject	hitEffectPrefab;

	public float	initSpeed		= 5;
	public float	addSpeed		= 50;
	public float	maxSpeed		= 25;
	public float	speedAddStartTime = 0.1f;
	public float	initMaxRot		= 1;
	public float	addMaxRot		= 360;		//	最大旋回速度の増加速度
	public float	maxMaxRot		= 180;		//	最大旋回速度
	public float	maxRotAddStartTime	= 0.1f;		//	最大旋回速度が徐々に上がっていくのが始まる時間

	private float currentSpeed		= 5;
	private float currentMaxRot		= 1;
	private float timer;
	private GameObject target;
	private CircleCollider2D	targetCol;
	private Transform	targetTransform;
    private UnityEngine.Vector2 A;
    private UnityEngine.Vector2 C;
    private UnityEngine.Vector2 AB;
    private UnityEngine.Vector2 AC;

    void Awake()
	{
	}

	/// <summary>
	/// The target must carry a CircleCollider2D, since the touch test compares against it.
	/// </summary>
	public void StartMove(GameObject _targetObj, System.Action<Vector3,GameObject> callback)
	{
		currentSpeed	= initSpeed;
		currentMaxRot	= initMaxRot;
		timer			= 0;

		target			= _targetObj;
		targetCol		= target.GetComponent<CircleCollider2D>();
		targetTransform	= target.GetComponent<Transform>();

		StartCoroutine(MoveUpdate(callback));
	}

	IEnumerator MoveUpdate(System.Action<Vector3,GameObject> callback)
	{
		while(true)
		{
     		Move(GetTheta());

			if(selfCol.IsTouching(targetCol))
			{
                break;
			}
			yield return null;
		}

		ObjectPool.instance.ReleaseGameObject(this.gameObject);
		rigidbody2D.velocity = Vector2.zero;
		callback.Invoke(selfTransform.position, hitEffectPrefab);
	}
	//軽いバージョン
	IEnumerator MoveUpdateLightVer(System.Action<Vector3,GameObject> callback)
	{
		float startTime = Time.timeSinceLevelLoad;
		Vector3 startPosition = this.transform.position;

		//疑似的な距離計算なので、調整が必要。現状1/2.5を基準に速度を調整。35よりも速いとスカる
		float duration = Vector2.Distance(targetTransform.position, selfTransform.position) / (maxSpeed/ 2.5f);
		Vector3 goalPos = targetTransform.position;

		while(true)
		{
			float diff = Time.timeSinceLevelLoad - startTime;
			float rate = diff / duration;

			this.transform.position = Vector3.Lerp(startPosition, goalPos,rate);

			if(selfCol.IsTouching(targetCol))
			{
				break;
			}
			else if(rate >= 1.0f)
			{
				break;
			}

			yield return null;

		}

		ObjectPool.instance.ReleaseGameObject(this.gameObject);
		rigidbody2D.velocity = Vector2.zero;
		callback.Invoke(selfTransform.position, hitEffectPrefab);
	}

	IEnumerator MoveUpdateTweenVer(System.Action<Vector3, GameObject> callback)
	{
		//疑似的な距離計算なので、調整が必要。現状1/2.5を基準に速度を調整。35よりも速いとスカる
		float duration = Vector2.Distance(targetTransform.position, selfTransform.position) / (maxSpeed / 2.5f);

		//Tweenを使っての実装
		selfTransform.DOMove(targetTransform.position, duration);

		// Ends on time alone, with no contact check; the tween heads for the target's position at
		// the start.
		yield return new WaitForSeconds(duration);

		ObjectPool.instance.ReleaseGameObject(this.gameObject);
		rigidbody2D.velocity = Vector2.zero;
		callback.Invoke(selfTransform.position, hitEffectPrefab);
	}

	void Move(float rot)
	{
		// The per-frame turn is limited to ±currentMaxRot degrees, which starts at initMaxRot and
		// grows once timer passes maxRotAddStartTime.
		if(rot > currentMaxRot)			rot = currentMaxRot;
		else if(rot < -currentMaxRot)	rot = -currentMaxRot;

		transform.eulerAngles += new Vector3(0, 0, rot);
		timer += Time.deltaTime;

		if(timer > maxRotAddStartTime)	UpdateRot();
		if(timer > speedAddStartTime)	UpdateSpeed();

		// Caps speed at the distance coverable in one frame so the object does not pass the target
		// in a single step.
		float speed =Mathf.Min(currentSpeed, Vector2.Distance(selfTransform.position, targetTransform.position) / Time.deltaTime);
		rigidbody2D.velocity = selfTransform.up * speed;
	}

	float GetTheta()
	{
		A = selfTransform.position;
		C = targetTransform.position;
		AB = selfTransform.up;
		AC = C - A;	// C - A

		float dot = Vector3.Dot(AB, AC);
		// Acosf clamps the cosine to [-1, 1] because float rounding can push it just outside,
		// where Mathf.Acos returns NaN.
		float abs = Acosf(dot / (Length(AB) * Length(AC)));

		// The 2D cross product's sign picks the turn direction: facing up (0,1) with the target at
		// (1,0) gives 90 degrees and cross 0·0 − 1·1 = −1, so −90, a clockwise turn.
		if(AB.x * AC.y - AB.y * AC.x < 0)	abs = -abs;

		return abs * 180 / Mathf.PI;
	}

	float Length(Vector2 vec)
	{
		return Mathf.Sqrt(vec.x * vec.x + vec.y * vec.y);
	}

	float Acosf(float a)
	{
		if(a < -1.0f)	a = -1.0f;
		if(a > 1.0f)	a = 1.0f;

		return Mathf.Acos(a);
	}

	/// <summary>
	/// Both ramps are linear per second and capped, speed at maxSpeed and turn limit at maxMaxRot.
	/// </summary>
	void UpdateSpeed()
	{
		currentSpeed	+= addSpeed * Time.deltaTime;
		currentSpeed	= Mathf.Min(currentSpeed, maxSpeed);
	}

	void UpdateRot()
	{
		currentMaxRot += addMaxRot * Time.deltaTime;
		currentMaxRot = Mathf.Min(currentMaxRot, maxMaxRot);
	}
}
