using System;
using System.Data;
using System.Collections;

using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Handler para auxiliar no tratamento de imagens
  /// </summary>
  public class SOLRITRAImageHandler
  {
    IDbServices dbs;
    string IdColumn = "IDIMAGEM";
    string ImageColumn = "IMAGEM";
    DataTable Table = null;
    ArrayList DeleteList = new ArrayList();

    public SOLRITRAImageHandler(DataTable table, IDbServices dbs, IRMSAutoInc autoInc)
    {
      Table = table;
      this.dbs = dbs;
    }

    public SOLRITRAImageHandler(DataTable table, SOLRITRADataServer dataServer)
    {
      Table = table;
      this.dbs = dataServer.DBS;
    }

    /// <summary>
    /// Cria uma nova instância de SOLRITRAImageHandler
    /// </summary>
    /// <param name="idColumn">Nome da Coluna de Id da imagem</param>
    /// <param name="imageColumn">Nome da Coluna de imagem</param>
    /// <param name="table">DataTable onde ocorrerá o controle de atualização</param>
    /// <param name="dbs">Conexão com o banco de dados</param>
    /// <param name="autoInc">Gerador de AutoIncrement</param>
    public SOLRITRAImageHandler(string idColumn, string imageColumn, DataTable table, IDbServices dbs, IRMSAutoInc autoInc)
    {
      IdColumn    = idColumn;
      ImageColumn = imageColumn;
      this.dbs    = dbs;
      Table       = table;
    }

    public SOLRITRAImageHandler(string idColumn, string imageColumn, DataTable table, SOLRITRADataServer dataServer)
    {
      IdColumn = idColumn;
      ImageColumn = imageColumn;
      Table = table;
      this.dbs = dataServer.DBS;
    }

    private bool IsNull(object value)
    {
      return ((value == null) || (value == System.DBNull.Value));
    }

    /// <summary>
    /// Inicia um processo de atualização de imagens
    /// </summary>
    /// <remarks>Utilize este método antes de atualizar o banco de dados</remarks>
    public void BeginImageUpdate()
    {
      this.DeleteList.Clear();

      using (IRMSImageServer imageServer = SOLRITRABroker.CreateServer<IRMSImageServer>("SOLRITRAImageServer"))
      {
        if ((this.Table != null) && (this.Table.Rows != null))
        {
          foreach (DataRow dr in Table.Rows)
          {
            object image;
            object currId;

            if (dr.RowState == DataRowState.Deleted)
            {
              image   = dr[ImageColumn, DataRowVersion.Original];
              currId  = dr[IdColumn, DataRowVersion.Original];
            }
            else
            {
              image   = dr[ImageColumn];
              currId  = dr[IdColumn];
            }


            if ((!IsNull(currId)) && ((dr.RowState == DataRowState.Deleted) || (IsNull(image))))
            {
              this.DeleteList.Add(currId);

              // Não zera se for deleted
              if (dr.RowState != DataRowState.Deleted)
                dr[IdColumn] = System.DBNull.Value;
            }
            else if ((dr.RowState != DataRowState.Deleted) &&
                       !IsNull(image))
            {
              int id = 0;
              try
              {
                id = SOLRITRAConvert.ToInt32(currId);
              }
              catch
              {
                // id -> 0
              }

              byte[] bin = image as byte[];

              if (bin != null)
              {
                int newId = imageServer.SetImage(bin, id);

                dr[IdColumn] = newId;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Finaliza o processo de atualização de imagens
    /// </summary>
    /// <remarks>Utilize este método depois de atualizar o banco de dados</remarks>
    public void EndImageUpdate()
    {
      using (IRMSImageModule ImageModule = SOLRITRABroker.CreateObject<IRMSImageModule>("SOLRITRAImageModule"))
      {
        ImageModule.SetDbServices(this.dbs);

        foreach (int imageId in this.DeleteList)
        {
          ImageModule.RemoveImage(imageId);
        }
      }
    }
  }
}
