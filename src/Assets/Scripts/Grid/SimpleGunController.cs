namespace Assets.Scripts.Grid
{
	/// <summary>
	/// The plain gun: jumped over, it fires and stays where it is. Its cannon sprites carry no
	/// postfix, and GetName writes "SimpleGun" in saved JSON.
	/// </summary>
	public class SimpleGunController : GunController
	{
		public override string GetPostfix()
		{
			return string.Empty;
		}
	}
}
