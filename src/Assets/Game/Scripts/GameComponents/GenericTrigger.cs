/// <summary>
/// A parameterless callback that ButtonGeneric stores and fires on click.
/// </summary>
public delegate void GenericTrigger();
