using UnityEngine;

namespace EVRILIX.Roads.Splination
{
	 //Enum for specifying collision system to be used.
	 
	public enum CollisionTypeEnum
	{
		None,                       //No collision.
		SimpleMeshTriangle,         //Simple mesh made from triangles.  Must specify subdivness of the road.
		SimpleMeshTrapezoid,        //Simple mesh made from trapezoid.  Must specify subdivness of the road.
		MeshCollision,              //Full mesh collider.  Accurate collisions based on the road mesh.  Must specify subdivness of the road.
		BoxCollision                //Optional, experimental box collision system.  Creates boxes based on the road values.  Most accurate for simple splines (5 or less points).
	}
	
	
	 //Enum for specifying axis of mesh to move along.
	 
	public enum AxisTypeEnum
	{
		X,
		Z
	}
	
	
	 //Enum for specifying if a texture should be repeated along a given axis.
	 
	public enum RepeatUVTypeEnum
	{
		None,
		X,
		Y
	}
}
