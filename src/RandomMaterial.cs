/*
 * Puts a randomly chosen material into one slot of the renderer, doing nothing when any input is
 * missing or the slot is out of range.
 */
using UnityEngine;

public class RandomMaterial : MonoBehaviour
{
	public	int			_elementNumber	= 0;
	public	Material[]	_materials ;
	
	void Awake()
	{
		Renderer renderer = GetComponent<Renderer>();
		
		if ( null == renderer || null == _materials || 0 == _materials.Length || _elementNumber >= renderer.materials.Length)
		{
			return;
		}
		
		// The integer Random.Range excludes its maximum, so the index is always within the array.
		int	index = Random.Range ( 0, _materials.Length);
		
		if ( null == _materials[index] )
		{
			return;
		}
		
		// renderer.materials returns a copy, so the edited array must be assigned back.
		Material[]	materials = renderer.materials;
		materials[_elementNumber] = _materials[index];
		renderer.materials = materials;
	}
}
