// Stand-in for CRI File System: CriFsUtility
public static class CriFsUtility
{
	public static CriFsBindRequest BindCpk(CriFsBinder targetBinder, string srcPath)
	{
		return new CriFsBindRequest(targetBinder, srcPath);
	}
}
