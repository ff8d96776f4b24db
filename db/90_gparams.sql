-- A linha única de GPARAMS (parâmetros gerais): todo servidor a lê ao iniciar (locale, versão da base, CRC).
-- Versão da base = versão do programa (a versão de arquivo do GARMEREL.Lib.Server, 1.0.0.0); sem CRC calculado
-- (CONTROLE 0): o login recalcula o CRC pelo GParamsModule.
INSERT INTO GPARAMS (CONTROLE, VERSAOBASE, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
SELECT 0, '1.0.0.0', 'SYSTEM', NOW(), 'SYSTEM', NOW() FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM GPARAMS);
