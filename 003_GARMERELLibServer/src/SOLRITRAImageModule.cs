using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Constants;
using GARMEREL.Lib.SmartX;
using GARMEREL.Lib.Utils;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using System.Diagnostics;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Criptografia;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo(typeof(Resources), "SLibImageServerCaption", "G")]
    public class SOLRITRAImageModule : GARMEREL.Lib.Server.SOLRITRAModule, IRMSImageModule
    {
        #region Métodos Públicos

        /// <summary>
        /// Retorna o Hash da imagem diretamente do Banco, sem buscar ou atualizar o cache
        /// </summary>
        /// <remarks>Funcionando como cheksum</remarks>
        /// <param name="id">Código da imagem</param>
        /// <returns>Retorna o hash atual da imagem no banco</returns>
        public string GetHash(int id)
        {
            return SOLRITRAConvert.ToString(this.DBS.QueryValue("", "SELECT HASH FROM GIMAGEM (NOLOCK) WHERE ID = :ID", id));
        }

        /// <summary>
        /// Retorna a Imagem diretamente do Banco, sem buscar ou atualizar o cache
        /// </summary>
        /// <param name="id">Código de Registro da Imagem</param>
        /// <returns>O registro e o Hash da Imagem</returns>
        public SOLRITRAImageInfo GetImageInfo(int id)
        {
            SOLRITRAImageInfo imageInfo = new SOLRITRAImageInfo();
            DataSet ds = new DataSet();
            this.DBS.QueryFill(ds, "GIMAGEM", "SELECT ID, IMAGEM, HASH FROM GIMAGEM (NOLOCK) WHERE ID = :ID", id);
            bool result = ds.Tables.Contains("GIMAGEM") && ds.Tables["GIMAGEM"].Rows.Count > 0;
            if (result)
            {
                byte[] image = null;
                string hash = null;
                object hashAlgo = ds.Tables["GIMAGEM"].Rows[0]["HASH"];
                object imgAlgo = ds.Tables["GIMAGEM"].Rows[0]["IMAGEM"];
                if (SOLRITRAConvert.IsNotNull(hashAlgo))
                    hash = (string)hashAlgo;
                if (SOLRITRAConvert.IsNotNull(imgAlgo))
                    image = (byte[])imgAlgo;
                imageInfo = new SOLRITRAImageInfo() { Hash = hash, Image = image };
            }

            return imageInfo;
        }

        /// <summary>
        /// Inclui ou atualiza a imagem informada no Banco de Dados
        /// </summary>
        /// <param name="image">Dados da Imagem</param>
        /// <param name="AutoInc">Registro de autonumeração</param>
        /// <param name="id">Código do Registro, caso seja "0" um código é automaticamente gerado.</param>
        /// <param name="codSistema">codigo da aplicação (sistema) que está realizando o registro</param>
        /// <param name="imageInfo">Retorna os dados gerados para a Imagem, caso houver atualize</param>
        /// <returns>Retorna o ID do registro do Banco que armazena a imagem, caso seja uma nova Imagem o ID será diferente do parametro dado, caso seja uma atualização manterá o parametro fornecido.</returns>
        public int SetImage(byte[] image, IRMSAutoInc AutoInc, int id, string codSistema, out SOLRITRAImageInfo imageInfo)
        {
            imageInfo = null;

            using (DataSet ds = new DataSet())
            {
                // Carrega o registro
                this.DBS.QueryFill(ds, "GIMAGEM", "SELECT ID, CODSISTEMA, IMAGEM, HASH FROM GIMAGEM (NOLOCK) WHERE ID = :ID", id);
                DataTable dt = ds.Tables["GIMAGEM"];
                DataRow row;
                
                if (!(dt.Rows.Count > 0))
                {
                    // como a imagem não existe, registra uma nova
                    row = dt.NewRow();
                    row["ID"] = AutoInc.GetNewValue("GARMEREL", 0, "GIMAGEM", "GIMAGEM", "ID");
                    row["CODSISTEMA"] = codSistema;
                }
                else
                {
                    row = dt.Rows[0];
                }

                string hash = "";
                string savedHash = "";
                if (SOLRITRAConvert.IsNotNull(image))
                {
                    hash = SOLRITRACriptografia.GetMd5Hash(Encoding.Default.GetString(image));
                }
                if (SOLRITRAConvert.IsNotNull(row["HASH"]))
                {
                    savedHash = row["HASH"].ToString();
                }

                // ao atualizar, garantir que a imagem é diferente apenas para evitar atualizar a mesma imagem
                if (!hash.Equals(savedHash))
                {
                    row["IMAGEM"] = image;
                    row["HASH"] = hash;
                    if (row.RowState == DataRowState.Detached)
                    {
                        id = Convert.ToInt32(row["ID"]);
                        dt.Rows.Add(row);
                    }
                    
                    // Grava a imagem no banco
                    DBS.QueryUpdateTable(dt, DbServices.UpdateMode.All);
                    
                    // informa o hash e imagem para atualizar o cache (atualizar o cache neste método pode gerar deadlock)
                    imageInfo = new SOLRITRAImageInfo() { Hash = hash, Image = image };
                }
                
                return id;
            }
        }

        /// <summary>
        /// Remove a imagem do Banco de Dados.
        /// </summary>
        /// <param name="id">Código do Registro da imagem</param>
        /// <remarks>Exclui e dispara uma  exception caso houver relacionamentos pendentes (ForeignKey).</remarks>
        /// <returns>Retorna se remoção ocorreu ou não.</returns>
        public bool RemoveImage(int id)
        {
            try
            {
                this.DBS.QueryExec("DELETE FROM GIMAGEM WHERE ID = :ID", id);
                return true; // apenas retorna que mandou executar, mas sem validar se realmente removeu
            }
            catch (SOLRITRADbFkException e)
            {
                Trace.WriteLine(string.Format("GIMAGEM: REMOÇÃO DA IMAGEM DE REGISTRO {0} NÂO FOI REALIZADA POR ESTAR RELACIONADAS EM " +
                                "OUTROS PONTOS (ForeignKey). MAIS DETALHES: {1}", id, e));
            }
            return false;
        }
        #endregion
    }
}
