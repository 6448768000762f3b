using UnityEngine;

/// \brief Provides helper methodss for working with GameObject instances
public class GameObjectHelpers
{
	/// \brief Recursively locates a child instance within the provided transform heirarchy
	/// 
	/// \param trans	The transform to search for a child within
	/// \param name		The name of the child to locate and return
	public static Transform FindChildRecursive(Transform trans, string name)
	{
		for (int ChildIndex = 0; ChildIndex < trans.GetChildCount(); ChildIndex++)
		{
			Transform ChildTransform = trans.GetChild(ChildIndex);
			
			if (ChildTransform.name == name)
			{
				return ChildTransform;
			}
			
			Transform Child = FindChildRecursive(ChildTransform, name);
			if (null != Child)
			{
				return Child;
			}
		}
		
		return null;
	}

	/// \brief Locates a specified GameObject within the immediate child domain
	///
	/// \param obj		The object to search for the child
	/// \param childName	The name of the child to return the component from
	/// \returns			The child
	public static T GetComponentInSpecificChild<T>(GameObject obj, string childName) where T : Component
	{
		Transform childTransform = obj.transform.FindChild(childName);
		if (null == childTransform)
		{
			return null;
		}

		return childTransform.gameObject.GetComponent<T>();
	}
	
	/// \brief Locates a component recursively up the parental chain
	/// 
	/// \param obj				The object to perform a recursive search for the specific componnent
	/// \return					The instance of found parental component, or null
	public static T GetComponentInParentRecursive<T>(GameObject obj) where T : Component
	{
		// Resolve Parent
		Transform parentTransform = obj.transform.parent;
		if (null == parentTransform)
		{
			return null;
		}
		GameObject parent = parentTransform.gameObject;

		// Locate the component instance
		T component = parent.GetComponent<T>();
		if (null != component)
		{
			return component;
		}
			
		// Resolve parent one step
		return GetComponentInParentRecursive<T>(parent);
	}
}
