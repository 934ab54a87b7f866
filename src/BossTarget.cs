/*
 * Only holds a public reference to an Enemy for other components.
 */
using UnityEngine;

public class BossTarget : MonoBehaviour 
{
	public Enemy enemyReference;
}
