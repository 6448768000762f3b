/*
 * Gives the default clip a random speed factor between 0.8 and 1.3 and a random start point, so
 * copies do not animate in step.
 */
using UnityEngine;

public class RandomAnimOffset : MonoBehaviour
{
	void Start()
	{
		if (null != animation)
		{
			animation[animation.clip.name].normalizedSpeed	*= Random.Range ( 0.8f, 1.3f ); 
			animation[animation.clip.name].normalizedTime	=  Random.value ;
		}
	}
}
