/*
 * Sets the damage text and shows the first enemy of a list at the enemy spot.
 */
using System.Collections.Generic;
using MeldeFen.M3Line.Code;
using MeldeFen.Match3;
using MeldeFen.Match3.Code.Control;
using MeldeFen.TK2DEasyBinding.MonoView;
using Gamelogic.Extensions;
using Gamelogic.Extensions.Algorithms;
using UnityEngine;

namespace MeldeFen.M3Line.Code
{
public class M3LineUIController : Singleton<M3LineUIController>
{
	public tk2dTextMesh DamageText;
	public Transform EnemySpot;

	public void SetText(string text)
	{
		DamageText.text = text;
	}

	public void ClearDamageText()
	{
		DamageText.text = string.Empty;
	}

    public void UpdateEnemyView(List<EnemyController> list, int leftDmg)
	{
		// Clears the spot first, so only the front enemy is shown; an empty list leaves the spot
		// empty.
		EnemySpot.DestroyChildren();
		if (list.IsEmpty())
		{
			return;
		}

		var enemyController = list[0];
		enemyController.gameObject.SetActive(true);
		enemyController.transform.parent = EnemySpot;
		enemyController.transform.ResetLocalPosition();
        // Applies leftover damage to the enemy just shown, which can kill it at once.
        enemyController.Damage(leftDmg);
	}
}
}
