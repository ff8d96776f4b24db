/*
 * Merges menu items defined as metadata into an already built ribbon menu. MergeWithController
 * asks the "RMMdiServer" server for the metadata rows of the menu's ribbon class name. For each
 * row it looks for a parent group by name across the menu's pages, then adds a new item to that
 * group. Rows whose parent is "ribbonGroupCustomizacao" go to the page "ribbonPageCustomizacao",
 * and that group is created there if it is missing. Items with a positive security id receive
 * policies through the CreateSecurityActions overloads. Any exception is swallowed, so items
 * merged before a failure stay in the menu.
 */
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IdentityModel;
using System.Linq;

namespace GARMEREL.Lib
{
    public class MetadadosMenuController : IDisposable
    {
        /// <summary>
        /// Opção indica que o item de menu não deve estar visivel
        /// </summary>
        private const string HiddenMenuOption = "HIDDEN";

        /// <summary>
        /// Security tag given, as a string, to the customization group when this class has to
        /// create it.
        /// </summary>
        private const int tagSegMetadadosCustomizacao = 826000024;

        /// <summary>
        /// Este métedo e responsavel por processar os metadados de origem manual e arquivo (QM) 
        /// </summary>
        /// <param name="controller"></param>
        public void MergeWithController(SOLRITRAMenu controller)
        {
            try
            {
                using (IRMMdiServer srv = SOLRITRABroker.CreateServer<IRMMdiServer>("RMMdiServer"))
                {
                    DataSet ds = srv.GetMetadataMenu(controller.ClassNameRibbon);

                    if (ds.Tables["GMDPROJETOMENU"].Rows.Count > 0)
                    {
                        ArrayList pages = new ArrayList();
                        // Holds references to the same page objects, so a group added to a page
                        // here is also in the controller's menu.
                        pages.AddRange(controller.Pages);
                        foreach (DataRow menu in ds.Tables["GMDPROJETOMENU"].Rows)
                        {
                            SOLRITRAMenuRibbonPageGroup group = null;
                            string menuPai = Convert.ToString(menu["MENUPAI"]);
                            // Only the part before the first semicolon names the parent, e.g.
                            // "grupoA;x" becomes "grupoA".
                            if (menuPai.Contains(";"))
                            {
                                string[] menuPaiSplit = menuPai.Split(';');
                                menuPai = menuPaiSplit[0];
                            }

                            foreach (SOLRITRAMenuRibbonPage page in pages)
                            {
                                // The customization parent only matches the page named
                                // "ribbonPageCustomizacao". If the menu has no such page, group
                                // stays null and the row adds nothing.
                                if (string.Compare(menuPai, "ribbonGroupCustomizacao") == 0)
                                {
                                    if (string.Compare(page.Name, "ribbonPageCustomizacao") == 0)
                                    {
                                        SOLRITRAMenuRibbonPageGroup groupCustomizacao = page.Groups.Cast<SOLRITRAMenuRibbonPageGroup>()
                                            .Where(aux => aux.Name == "ribbonGroupCustomizacao")
                                            .FirstOrDefault();
                                        // The group is created at most once per page, because
                                        // later rows find it in page.Groups through the query
                                        // above.
                                        if (groupCustomizacao == null)
                                        {
                                            groupCustomizacao = new SOLRITRAMenuRibbonPageGroup();
                                            groupCustomizacao.Text = "Metadados";
                                            groupCustomizacao.Name = "ribbonGroupCustomizacao";
                                            groupCustomizacao.Tag = tagSegMetadadosCustomizacao.ToString();
                                            page.Groups.Add(groupCustomizacao);
                                        }
                                        group = groupCustomizacao;
                                        break;
                                    }
                                }
                                else
                                {
                                    // The first page holding a group with the exact parent name
                                    // wins, and the outer loop stops there.
                                    foreach (SOLRITRAMenuRibbonPageGroup groupMerge in page.Groups)
                                    {
                                        if (groupMerge.Name.Equals(menuPai))
                                        {
                                            group = groupMerge;
                                            break;
                                        }
                                    }
                                    if (group != null)
                                        break;
                                }
                            }


                            // Falls back to 0 when the column can't be converted, and then no
                            // security policies are added.
                            int idSeguranca = SOLRITRAConvert.ToInt32(menu["IDSEGURANCA"], 0);
                            string Caption = Convert.ToString(menu["ROTULO"]);

                            // Caso o pai encontrado e diferente de vazio, ira ser motado como menu nome, permitir dar incluir, excluir, editar e definir layout, de acordo
                            // com a segurança
                            if (group != null)
                            {
                                SOLRITRAMenuItem item = new SOLRITRAMenuItem();
                                item.Text = Caption;
                                // Name repeats the caption, so two rows with the same ROTULO give
                                // items with the same Name.
                                item.Name = Caption;
                                // For example, CODIGO "ABC" gives the action name
                                // "SOLRITRAABCAction".
                                item.ActionName = string.Format("SOLRITRA{0}Action", menu["CODIGO"]);
                                item.Tag = idSeguranca.ToString();

                                if (idSeguranca > 0)
                                {
                                    CreateSecurityActions(idSeguranca.ToString(), Caption, item);
                                    // Adds the layout policy with position 4, after the three
                                    // policies with positions 1 to 3.
                                    CreateSecurityActions(idSeguranca.ToString(), "Definir Leiaute", 4, item);
                                }

                                // A row whose parent group wasn't found is skipped without any
                                // notice.
                                group.Items.Add(item);
                            }
                        }
                    }
                }
            }
            catch
            {
                //Não pode quebrar o produto, caso haja algum problema operacional 
            }
        }

        /// <summary>
        /// Incluí o menu Incluir, Excluir e Editar, autoamticamente de acordo com o informativo do originais, removendo a segurança Hidden
        /// </summary>
        /// <param name="idSeguranca"></param>
        /// <param name="caption"></param>
        /// <param name="item"></param>
        public void CreateSecurityActions(string idSeguranca, string caption, SOLRITRAMenuItem item)
        {
            // The prefix is joined to the caption without a space, so caption "Clientes" gives the
            // policy "IncluirClientes" with Tag 1.
            CreateSecurityActions(idSeguranca, "Incluir" + caption, 1, item);
            CreateSecurityActions(idSeguranca, "Excluir" + caption, 2, item);
            CreateSecurityActions(idSeguranca, "Editar" + caption, 3, item);
        }

        /// <summary>
        /// Incluí o menu de acordo os informativos contidos no originais, removendo a segurança Hidden (Oculto)
        /// </summary>
        /// <param name="idSeguranca"></param>
        /// <param name="caption"></param>
        /// <param name="position"></param>
        /// <param name="item"></param>
        public void CreateSecurityActions(string idSeguranca, string caption, int position, SOLRITRAMenuItem item)
        {
            // Each policy uses the same text for Name and Caption, and Tag holds the position
            // number.
            item.Policies.Add(new SOLRITRAMenuPolicy
            {
                Name = caption,
                Caption = caption,
                Tag = position
            });
        }

        /// <summary>
        /// Nothing is held, so there is nothing to release. Dispose only lets this class be used in
        /// a using block.
        /// </summary>
        public void Dispose() { }
    }

}
