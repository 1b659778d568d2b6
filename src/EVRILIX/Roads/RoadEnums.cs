namespace EVRILIX.Roads
{
	
	 //Enum for specifying an axis.
	 
	public enum AxisTypeEnum
	{
		X,
		Y,
		Z
	}
	
	
	 //Enum for specifying which update method to run.
	 
	public enum RoadUpdateTypeEnum
	{
		Full,                   //Used for standard updating of the mesh.  Rebuilds mesh from scratch every time called.
		Intersection,           //Update intersection meshes only.
		Railing,                //Update railing meshes only.
		CenterDivider,          //Update center divider meshes only.
		Bridges,                //Update bridges meshes only.
	}
	
	
	 //List of the available location options for signs.
	 
	public enum SignPlacementSubTypeEnum
	{
		Center          =   0,  //Sign in the center of the road, if possible.
		Left            =   1,  //Sign on the left side of the road.
		Right           =   2,  //Sign on the right side of the road.
	}
	
	
	 //List of the available railing types - base types.
	 
	public enum RailingTypeEnum
	{
		None            =   0,  //No railing. In that case railings will not be generated.
		Generic1        =   1,  //Generic #1.
		Generic2        =   2,  //Generic #2.
		K_Rail          =   3,  //Multi-Section "K" Rail.
		WBeam           =   4,  //Double Sided 'W' Beam (no 'G' rail).
	}
	
	
	//List of the available railing types - sub type for meshes which have sides.
	
	public enum RailingSubTypeEnum
	{
		Both            =   0,  //Place railings on both sides of the road.
		Left            =   1,  //Place a railing only on the left side of the road.
		Right           =   2,  //Place a railing only on the right side of the road.
	}
	
	
	 //List of the available end cap types for railings.
	 
	public enum EndCapTypeEnum
	{
		None            =   0,  //No railing end cap.
		WBeam           =   1,  //W-Beam metal railing connector.
		Barrels3Static  =   2,  //3 barrels that don't move on a base.
		Barrels3Rigid   =   3,  //3 barrels that move on a base to prevent damage and still provide a cushion.
		Barrels7Static  =   4,  //7 barrels that don't move on a base.
		Barrels7Rigid   =   5,  //7 barrels that move on a base to prevent damage and still provide a cushion.
	}
	
	
	 //List of the available center divider types.
	 
	public enum CenterDividerTypeEnum
	{
		None            =   0,  //No center divider will be created.
		K_Rail          =   1,  //"K" Rail center divider.
		KRail_Blinds    =   2,  //"K" Rail center divider with blinds.
		Wire            =   3,  //Wire barrier with metal posts.
		Markers         =   4,  //Rail signs denoting the start of a divider.
	}
}
