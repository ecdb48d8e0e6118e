/*
 * Builds one process-wide AutoMapper mapper that converts the data-access entities to their DTOs
 * and back. The static constructor runs Configure before the class is first used, so Mapper is
 * ready without an explicit setup call. Calling Configure again builds a fresh configuration and
 * replaces the shared instance. Every pair is registered with ReverseMap, so each mapping works in
 * both directions.
 */
using AutoMapper;
using ZalviRo.OAuth2.Dal;

namespace ZalviRo.OAuth2.Dal
{
    internal static class DalAutoMapper
    {
        /// <summary>
        /// Shared by all callers. The public setter lets any code swap the mapper, which then
        /// affects every later mapping.
        /// </summary>
        public static IMapper Mapper { get; set; }

        static DalAutoMapper()
        {
            Configure();
        }

        public static void Configure()
        {
            Mapper = new MapperConfiguration(cfg =>
            {
                cfg.CreateMap<Dal.Client, ZalviRo.OAuth2.Dto.ClientDto>().ReverseMap();
                cfg.CreateMap<Dal.ResponseType, ZalviRo.OAuth2.Dto.ResponseTypeDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2ResponseTypes, ZalviRo.OAuth2.Dto.OAuth2ResponseTypesDto>().ReverseMap();
                cfg.CreateMap<Dal.GrantType, ZalviRo.OAuth2.Dto.GrantTypeDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2GrantTypes, ZalviRo.OAuth2.Dto.OAuth2GrantTypesDto>().ReverseMap();
                cfg.CreateMap<Dal.AccessToken, ZalviRo.OAuth2.Dto.AccessTokenDto>().ReverseMap();
                cfg.CreateMap<Dal.RefreshToken, ZalviRo.OAuth2.Dto.RefreshTokenDto>().ReverseMap();
                cfg.CreateMap<Dal.RedirectUri, ZalviRo.OAuth2.Dto.RedirectUriDto>().ReverseMap();

                // A second family of mappings: the OAuth2_ prefixed entities map to the types in
                // the CnDBAI DTO namespace.
                cfg.CreateMap<Dal.OAuth2_Clients, ZalviRo.OAuth2.Dto.CnDBAI.OAuth2_ClientDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2_GrantTypes, ZalviRo.OAuth2.Dto.CnDBAI.OAuth2_GrantTypesDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2_ClientsGrantTypes, ZalviRo.OAuth2.Dto.CnDBAI.OAuth2_ClientGrantTypeDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2_ResponseTypes, ZalviRo.OAuth2.Dto.CnDBAI.OAuth2_ResponseTypesDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2_ClientsResponseTypes, ZalviRo.OAuth2.Dto.CnDBAI.OAuth2_ClientResponseTypeDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2_RedirectUris, ZalviRo.OAuth2.Dto.CnDBAI.OAuth2_RedirectUriDto>().ReverseMap();
                cfg.CreateMap<Dal.OAuth2_JSOrigins, ZalviRo.OAuth2.Dto.CnDBAI.OAuth2_JSOriginDto>().ReverseMap();
            }).CreateMapper();
        }
    }
}
