// Stand-in for Unity's PhysicMaterial: the bounciness and friction (and how two are combined) used by the physics stand-in.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float bounciness;
		public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;
		public float dynamicFriction = 0.6f;
		public PhysicMaterialCombine frictionCombine = PhysicMaterialCombine.Average;
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}
}
