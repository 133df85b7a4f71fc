namespace ObdeFen
{
  /// <summary>
  /// Callback with no arguments, raised when the log changes.
  /// </summary>
  public delegate void del_logUpdate();
}
