/// <summary>
/// Declares what a native label implementation must answer: one setup call, per-client label
/// creation and removal, connected and disconnected marks, and a global id string.
/// </summary>
public interface GlobalIdNativeLabelImplementationInterface
{
	void Init();
	void CreateAutomationLabel(int clientId);
	void RemoveAutomationLabel(int clientId);
	void SetConnected(int clientId);
	void SetDisconnected(int clientId);
	string GetGlobalId();
}
