/*
 * Declares AutoMapper maps between the update plugin's DTOs and the REST models. Most pairs map
 * both ways through ReverseMap, while the settings, service host and log-collection maps go one
 * way only. The open generic DtoList<> to ModelCollection<> map uses a converter that, for each
 * closed generic pair, searches the model's assembly once for a subclass of
 * ModelCollection<TDestination>, creates it, and fills its Members by mapping the items through
 * the same mapper. An element map for each item type must therefore also be registered.
 */
using AutoMapper;
using LanroLia.DTO;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;
using LanroLia.Platform.Plugin.UpdateManager.DTO.Packages;
using System;
using System.Collections.Generic;
using LanroLia.Common.Data.Model;
using System.Linq;
using System.Reflection;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Mappers
{
    /// <summary>
    /// AutoMapper profile which contains mappings from one type to another.
    /// </summary>
    public sealed class AutoMapperProfile : Profile
    {
        /// <summary>
        /// Constructor for <see cref="AutoMapperProfile"/>
        /// </summary>
        public AutoMapperProfile()
        {
            CreateMap<DtoPackagesInfo, UpdatePackageCollectionModel>().ReverseMap();
            CreateMap<DtoStateInfo, StateModel>().ReverseMap();
            CreateMap<DtoUpdateProgress, ProgressModel>().ReverseMap();
            CreateMap<DtoOriginPackage, OriginPackageInfo>().ReverseMap();
            CreateMap<DtoPackageVersions, PackageVersions>().ReverseMap();
            // Only model to DTO is mapped here; the reverse direction is not registered.
            CreateMap<UpdatePackagesSettingsModel, DtoUpdatePackagesSettings>();

            // Host settings of the service host API.
            CreateMap<DtoLogSettings, LogSettings>().ReverseMap();
            CreateMap<DtoNetworkSettings, HostNetworkSettings>().ReverseMap();
            CreateMap<DtoTimeZoneSettings, HostTimeZoneSettings>().ReverseMap();
            // These two map only from DTO to model.
            CreateMap<DtoServiceHostSettings, ServiceHostSettings>();
            CreateMap<DtoSaveZipLogs, CollectLogsResult>();

            CreateMap(typeof(DtoList<>), typeof(ModelCollection<>))
                    .ConvertUsing(typeof(DtoListToModelCollectionConverter<,>));
        }

        /// <summary>Provides mapping from DtoList to ModelCollection.</summary>
        private sealed class DtoListToModelCollectionConverter<TSource, TDestination> :
                ITypeConverter<DtoList<TSource>, ModelCollection<TDestination>>
            where TSource : DtoBase
            where TDestination : ModelBase
        {
            /// <summary>
            /// The field is static inside a generic class, so each TSource/TDestination pair
            /// resolves and caches its own subclass on first use, or caches null when none exists.
            /// </summary>
            private static readonly Lazy<Type> s_destType = new Lazy<Type>(() =>
            {
                // find derived Modelcollection
                var matches = FindAllDerivedTypes<ModelCollection<TDestination>>(typeof(TDestination).Assembly);
                if(matches.Count == 0)
                    return null;
                // When several types match, the first one in the assembly's GetTypes order wins.
                return matches[0];
            });

            public ModelCollection<TDestination> Convert(DtoList<TSource> source, ModelCollection<TDestination> destination, ResolutionContext context)
            {
                // A found subclass replaces whatever destination AutoMapper passed in; the
                // subclass needs a public parameterless constructor.
                if(s_destType.Value != null)
                    destination = Activator.CreateInstance(s_destType.Value) as ModelCollection<TDestination>;

                if(destination == null)
                    destination = new ModelCollection<TDestination>();

                // Members is replaced rather than appended to; for example, a DtoList of three
                // items yields exactly three mapped members.
                destination.Members = context.Mapper.Map<List<TDestination>>(source.Items);

                return destination;
            }

            /// <summary>
            /// Returns every type in the assembly that is assignable to T, except T itself,
            /// including types that derive through intermediate classes.
            /// </summary>
            public static List<Type> FindAllDerivedTypes<T>(Assembly assembly)
            {
                var derivedType = typeof(T);
                return
                assembly
                .GetTypes()
                .Where(t =>
                    t != derivedType &&
                    derivedType.IsAssignableFrom(t)
                    ).ToList();

            }
        }
    }
}
