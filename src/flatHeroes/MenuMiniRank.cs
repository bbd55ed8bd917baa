/*
 * Base for rank markers that attach beside a menu option's text: AttachToOption measures half the
 * text width and passes subclasses a rightward offset through OnAttachToOption.
 */
using UnityEngine;
using lemon;

namespace flatHeroes
{
	public abstract class MenuMiniRank : LemonObject {
		protected Transform m_targetOption;
		protected Vector3 m_baseOffset = new Vector3(0.1f, 0.25f, 0f);

		protected MenuMiniRank()
		{
		}

		public void AttachToOption(Transform option, TextMesh textMesh)
		{
			// Extents over x scale, times 0.1: extents 0.15 at scale 0.1 give 1.5, so the offset
			// is 0.15 to the right.
			float halfTextMeshWidth = textMesh.GetComponent<Renderer>().bounds.extents.x / textMesh.transform.localScale.x;
			m_targetOption = option;
			OnAttachToOption(option, Vector3.right * halfTextMeshWidth * 0.1f);
		}

		protected virtual void OnAttachToOption(Transform option, Vector3 offset)
		{
		}
	}
}
