// Stand-in for Unity's PhysicMaterial: the bounciness (and how two are combined) used by the physics stand-in.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float bounciness;
		public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}
}
