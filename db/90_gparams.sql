-- A linha única de GPARAMS (parâmetros gerais): todo servidor a lê ao iniciar (locale, versão da base, CRC).
-- Versão da base = versão do programa (a versão de arquivo do GARMEREL.Lib.Server, 1.0.0.0); sem CRC calculado
-- (CONTROLE 0): o db/91_mestre.sql grava o CRC.
-- Fluig: o stand-in stubs/Fluig/ (README) em 127.0.0.1:8060, empresa 1, administrador fluigadm (senha S3nh@Fluig criptografada
-- com a chave RMFLUIG, como o SOLRITRAFluigMod a lê); o Fluig Identity do stand-in em 127.0.0.1:8061 (JSON de FLUIGCONFIGURATION).
-- License Server: o stand-in stubs/VALRELIN.Licence.LSCloud (README) nesta máquina, na porta padrão do produto (5555).
INSERT INTO GPARAMS (CONTROLE, VERSAOBASE, FLUIGSERVERURL, FLUIGIDEMPRESA, FLUIGUSUARIO, FLUIGSENHA, FLUIGCONFIGURATION,
  LICENCESERVERADDRESS, LICENCESERVERPORT, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
SELECT 0, '1.0.0.0', 'http://127.0.0.1:8060/', '1', 'fluigadm',
  'wXYbgSx2OngUeifPabiCGldddj5wYk85uycDpYxl2DwwNkMcjr/grwEfZ7TcIIAdA4ZMC1EiqpXGBLe6QcKKbw==',
  '{"baseAddress":"http://127.0.0.1:8061/","companyId":"1"}', '127.0.0.1', 5555,
  'SYSTEM', NOW(), 'SYSTEM', NOW() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM GPARAMS);
