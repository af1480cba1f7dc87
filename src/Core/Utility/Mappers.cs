/*
 * Lets any object call source.Map<T>(mapper), which forwards to AutoMapper's Map<T>.
 */
using AutoMapper;

namespace DraveRa.Core.Utility;

public static class Mappers
{
    public static T Map<T>(this object source, IMapper mapper)
        => mapper.Map<T>(source);
}
