/*
 * Component kinds valued 1, 2 and 4, distinct bits that can be combined with bitwise OR.
 */
namespace lemon
{
	public enum ComponentList
	{
		RendererComponent = 1,
		RigidBodyComponent,
		ColliderComponent = 4
	}
}
