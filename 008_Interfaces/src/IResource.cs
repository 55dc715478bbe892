/*
 * Looks up a resource object by its string key.
 */
using System;

namespace Interfaces
{
    public interface IResource
    {
        Object FindResource(String key);
    }
}
