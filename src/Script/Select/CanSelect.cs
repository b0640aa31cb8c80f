// Asks whether a character panel may be selected now
public delegate bool CanSelect();
