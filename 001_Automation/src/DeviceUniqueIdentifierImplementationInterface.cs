public interface DeviceUniqueIdentifierImplementationInterface
{
}
