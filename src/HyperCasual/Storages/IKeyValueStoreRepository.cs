/*
 * Hands out KeyValueStore by name; KeyValueStore.Repo forwards to KeyValueStore.Get.
 */
namespace HyperCasual.Storages
{
    public interface IKeyValueStoreRepository
    {
        KeyValueStore Get(string name);
    }
}
