using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Data.ORM.Dapper;
using GARMEREL.Lib.Data.ORM.Dapper.Internal;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Server.Properties;
using System.Collections;

namespace GARMEREL.Lib.Server.FieldLevelSecurity
{
    public class DefaultFieldLevelSecurityChecker<TDto> : IFieldLevelSecurityChecker<TDto> where TDto : SOLRITRABaseDTO
    {
        private readonly IClassMapper _mapper;

        public DefaultFieldLevelSecurityChecker(IClassMapper mapper)
        {
            _mapper = mapper;
        }

        public IEnumerable<string> GetDeniedViewItems(IEnumerable<FieldLevelSecurityInfo> denyViewItems)
        {
            foreach (var p in _mapper.Properties)
            {
                var secName = p.Options.FieldLevelSecurity.SecurityColumnName;
                var secTableName = p.Options.FieldLevelSecurity.SecurityTableName;

                if (!(p is MVVMPropertyMap mvvm))
                {
                    // Não valida os outros tipos.
                    continue;
                }

                if (denyViewItems.Any(x => string.Compare(x.ColumnName, secName, true) == 0 && string.Compare(x.TableName, secTableName, true) == 0))
                {
                    if (mvvm.PropertyMapInfos.Any())
                    {
                        foreach (var mapInfo in mvvm.PropertyMapInfos)
                            yield return mapInfo.Path;
                    }
                    else
                    {
                        yield return mvvm.Name;
                    }
                }
            }
        }

        public void CheckForInsert(TDto dto, IEnumerable<FieldLevelSecurityInfo> denyInsert)
        {
            ProcessProperties(denyInsert, (p, mapInfo) =>
            {
                ReflectionHelper.SetProperty(mapInfo.Path, dto, mapInfo.DefaultValue);
            });
        }

        public void CheckForEdit(TDto dto, TDto dtoDefault, IEnumerable<FieldLevelSecurityInfo> denyEdit, ApiFieldLevelSecurityEditContext context = ApiFieldLevelSecurityEditContext.Put)
        {
            // RN: Caso o campo seja alterado, e o valor diferente do default, lançar exceção.
            // Caso o campo seja alterado, e o valor é igual ao default, exceção não é necessária, pois não há dado para alterar, e a informação do campo é apenas complementar)
            // Caso o campo de segurança esteja no DTO, porém o DTO for copiado do DTO obtido, o comportamento é NO PONTO ONDE ASSUMIMOS se o campo não veio no DTO, foi preenchido com o default.
            // Neste caso não irá lançar exceção por estar identico ao default.
            // Esse é o comportamento esperado, pois no método Get, deverá passar o campo de segurança.
            // Caso o campo tenha sido alterado, não há como emitir exceção, pois não saberia se o valor veio do DTO obtido ou se o dado foi alterado manualmente pelo projeto.
            // Assim, caso cópia o DTO obtido para alterar algo, e o campo possua segurança, a exceção não será emitida, e o valor setado de default, sobrescrito o valor que veio da consulta.

            ProcessProperties(denyEdit, (p, mapInfo) =>
            {
                if (CheckFieldSecurityForEdit(dto, mapInfo.Path, context))
                    return;

                var valueOnDto = ReflectionHelper.GetProperty(mapInfo.Path, dto);
                
                var defaultValue = mapInfo.DefaultValue;
                if (dtoDefault != null)
                    defaultValue = ReflectionHelper.GetProperty(mapInfo.Path, dtoDefault);

                if (IsValueChanged(valueOnDto, defaultValue))
                {
                    throw new SOLRITRAFieldsSecurityException(string.Format(Resources.SLibFieldSecurityUserCanNotModify, p.Name));
                }
            },
                (fieldName) =>
                {
                    return CheckFieldSecurityForEdit(dto, fieldName, context);
                });
        }

        public void CheckForDelete(IEnumerable<FieldLevelSecurityInfo> denyEdit)
        {
            ProcessProperties(denyEdit, (p, mapInfo) =>
            {
                throw new SOLRITRAFieldsSecurityException(string.Format(Resources.SLibFieldSecurityUserCanNotDelete, p.Options.FieldLevelSecurity.SecurityColumnName));
            });
        }

        private void ProcessProperties(IEnumerable<FieldLevelSecurityInfo> securityInfos, 
            Action<IPropertyMap, MVVMPropertyMapInfo> action, FieldSecurityCheckDelegate checkFieldSecurity = null)
        {
            foreach (var p in _mapper.Properties)
            {
                var secName = p.Options.FieldLevelSecurity.SecurityColumnName;
                var tableName = p.Options.FieldLevelSecurity.SecurityTableName;
                if (securityInfos.Any(fi => fi.ColumnName.Equals(secName, StringComparison.OrdinalIgnoreCase) && fi.TableName.Equals(tableName, StringComparison.OrdinalIgnoreCase)) 
                    && !p.Ignored && !p.IsReadOnly)
                {
                    if (!(p is MVVMPropertyMap mvvm))
                    {
                        // Não valida os outros tipos.
                        continue;
                    }

                    if (checkFieldSecurity != null && !mvvm.PropertyMapInfos.Any() && checkFieldSecurity(secName))
                    {
                        continue;
                    }

                    foreach (var mapInfo in mvvm.PropertyMapInfos)
                    {
                        action(p, mapInfo);
                    }
                }
            }
        }

        public static bool IsValueChanged(object valueOnDto, object defaultValue)
        {
            if (valueOnDto == null && defaultValue == null)
                return false;

            if (valueOnDto == null && defaultValue != null)
                return true;

            if(valueOnDto is IList)
            {
                var valueOnDtoList = (valueOnDto as IEnumerable)?.Cast<Object>();
                var defaultValueList = (defaultValue as IEnumerable)?.Cast<Object>();
                return IsValueChangedOnList(valueOnDtoList,defaultValueList);
            }


            return !valueOnDto.Equals(defaultValue);
        }

        public static bool IsValueChangedOnList<Tprop>(IEnumerable<Tprop> valueOnDto, IEnumerable<Tprop> defaultValue)
        {
            if (valueOnDto == null && defaultValue == null)
                return false;

            if (valueOnDto == null || defaultValue == null)
                return true;

            int sizeFirstList = valueOnDto.Count();
            int sizeSecondList = defaultValue.Count();
            int amountCommonElements = valueOnDto.Intersect(defaultValue).Count();

            bool isMatchedList = sizeFirstList == sizeSecondList && amountCommonElements == sizeSecondList;
            return !isMatchedList;

        }

        /// <summary>
        /// Lança exceção se o usuário entar usar o Put para atualizar um campo de segurança.
        /// </summary>
        private bool CheckFieldSecurityForEdit(TDto dto, string secName, ApiFieldLevelSecurityEditContext context)
        {
            if (IsFromPatch(context) && !dto.PropertiesSentByTheUser.Any(s => string.Compare(s, secName, true) == 0))
            {
                // Não estava presente no JSON, então não precisa validar se alterou o valor.
                return true;
            }

            if (_mapper.SkipCheckPropertyMapInfoForFieldLevelSecurity)
            {
                // Fail safe
                throw new SOLRITRAFieldsSecurityException(string.Format(Resources.SLibFieldSecurityUserCanNotModify, secName));
            }

            return false;
        }

        private static bool IsFromPatch(ApiFieldLevelSecurityEditContext context)
        {
            return context == ApiFieldLevelSecurityEditContext.Patch;
        }

        private delegate bool FieldSecurityCheckDelegate(string fieldName);
    }
}
