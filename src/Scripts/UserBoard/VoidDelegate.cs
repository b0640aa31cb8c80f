// A call-back with no argument and no result
public delegate void VoidDelegate();
