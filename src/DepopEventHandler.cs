/// <summary>
/// Event delegate taking a sender and DepopEventArgs, in the standard .NET handler shape.
/// </summary>
public delegate void DepopEventHandler(object sender, DepopEventArgs e);
