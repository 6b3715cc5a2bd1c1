/*
 * Orders creatures by ascending cached distance to target. Two distinct creatures at home in the
 * same home are ordered by CreatureId instead and never compare equal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class sortCreaturesByDistanceToTarget : IComparer<CreatureBase>
{
	public int Compare(CreatureBase a, CreatureBase b){
		if (a == b)
		{
			return 0;
		}
		if (a.IsAtHome && b.IsAtHome && a.Home == b.Home)
		{
			if (a.CreatureId > b.CreatureId)
			{
				return (1);
			}else{
				return (-1);
			}
		}
	
		if (a.CachedDistanceToTarget > b.CachedDistanceToTarget)
		{
			return (1);
		}else if (a.CachedDistanceToTarget < b.CachedDistanceToTarget)
		{
			return (-1);
		}else{
		   return 0;
		}
	}
}
