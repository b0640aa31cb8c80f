/*
 * Reads a stage's target layout records from "Stage/" + filename; returns null with error false
 * when asset bundles aren't ready, and null with error true when reading throws.
 */
using System;

public class StageTargetManager
{
	public StageTargetManager(){
	}

	public static TargetEditData[] getStageData(string filename, out bool error){
		error = false;
		
		if( AssetBundleManager.Ready() == false ) {
			return null;
		}
		
		TargetEditData[] ret = null;
					
		try
		{
			ret = BinaryFormatter.ReadBins<TargetEditData>( "Stage/" + filename );		
		}
		catch( Exception )
		{
			error = true;
		}
				
		return ret;
	}
}
