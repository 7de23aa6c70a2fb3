/*
 * An abstract rotatable obstacle cannon whose view follows its rotation. Rotate turns the entity
 * by -90 degrees, then calls UpdateView. UpdateView turns the Cannon child the opposite way so its
 * sprite stays upright. It picks a side, up or down sprite with the subclass postfix, and turns on
 * only the Boom child that faces the arrow vector. That child's particle system is stored in boom
 * for the fx controller's Boom effect.
 */
using Assets.Scripts.Fx;
using Gamelogic.Extensions;
using Gamelogic.Grids;
using UnityEngine;

namespace Assets.Scripts.Grid
{
	public abstract class GunController : MapEntity
	{
		public override bool IsRotatable
		{
			get { return true; }
		}

		public override bool IsObstacle
		{
			get { return true; }
		}

		public override void Rotate()
		{
			base.Rotate();
			UpdateView();
		}

		public ParticleSystem boom;
		
		public void Boom()
		{
			Singleton<InputController>.Instance.fxController.Boom(this);
		}

		public override void UpdateView()
		{
			Transform cannon = transform.Find("Cannon");
			Vector3 localEulerAngles = cannon.transform.localEulerAngles;

			// This cancels the parent's turn. For example, a parent z of 270 sets the cannon's z
			// to -270, so the sprite stays upright.
			localEulerAngles.z = -transform.localEulerAngles.z;

			cannon.localEulerAngles = localEulerAngles;

			tk2dBaseSprite cannonSprite = cannon.GetComponent<tk2dBaseSprite>();

			RectPoint arrowVector = GetArrowVector();

			Transform boomUp = transform.Find("BoomUP");
			Transform boomLeft = transform.Find("BoomLEFT");
			Transform boomRight = transform.Find("BoomRIGHT");
			Transform boomDown = transform.Find("BoomDOWN");
			
			// All four are turned off first, so exactly one effect stays on after the branch
			// below.
			boomLeft.gameObject.SetActive(false);
			boomRight.gameObject.SetActive(false);
			boomUp.gameObject.SetActive(false);
			boomDown.gameObject.SetActive(false);
			

			if (arrowVector == RectPoint.West)
			{
				cannonSprite.SetSprite("CannonSide" + GetPostfix());
				cannonSprite.FlipX = false;

				boomLeft.gameObject.SetActive(true);
				boom = boomLeft.GetComponent<ParticleSystem>();
			}
			else if (arrowVector == RectPoint.East)
			{
				cannonSprite.SetSprite("CannonSide" + GetPostfix());
				// East uses the side sprite, mirrored.
				cannonSprite.FlipX = true;

				boomRight.gameObject.SetActive(true);
				boom = boomRight.GetComponent<ParticleSystem>();
			}
			else if (arrowVector == RectPoint.South)
			{
				cannonSprite.SetSprite("CannonDown" + GetPostfix());
				cannonSprite.FlipX = false;

				boomDown.gameObject.SetActive(true);
				boom = boomDown.GetComponent<ParticleSystem>();
			}
			else if (arrowVector == RectPoint.North)
			{
				cannonSprite.SetSprite("CannonUp" + GetPostfix());
				cannonSprite.FlipX = false;

				boomUp.gameObject.SetActive(true);
				boom = boomUp.GetComponent<ParticleSystem>();
			}
		}

		public    abstract string    GetPostfix();
	}
}
